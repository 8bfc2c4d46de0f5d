namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Interfcae for tabs.
    /// </summary>
    public interface ITabViewModel
    {
        /// <summary>
        /// Method, called when lost tab selection.
        /// </summary>
        void OnLostSelection();

        /// <summary>
        /// Method, called when tab selected.
        /// </summary>
        void OnSelection();
    }
}
