namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards
{
    /// <summary>
    /// Представляет модель шага действий мастера
    /// </summary>
    public class WizardActionViewModel<T> : ViewModel
    {
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="WizardActionViewModel{T}"/>
        /// </summary>
        public WizardActionViewModel()
        {
            // Actions start enabled.
            this.IsEnabled = true;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Значение, соответствующее типу действия
        /// </summary>
        public T ActionType { get; set; }

        #endregion
    }
}
