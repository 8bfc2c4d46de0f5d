namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    /// <summary>
    /// ViewModel диалога-оповещения
    /// </summary>
    public class SimpleMessageBoxViewModel : ViewModel
    {
    }
}
