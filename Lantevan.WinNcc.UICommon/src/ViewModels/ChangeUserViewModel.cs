namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    /// <summary>
    /// ViewModel для смены пользователя.
    /// </summary>
    public class ChangeUserViewModel : DialogPageViewModel
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public ChangeUserViewModel()
        {
            // The switch-user dialog reuses the login template, so it shows the same fields as the
            // login screen.
            ViewModelTemplate = "LoginTemplate";
        }
    }
}
