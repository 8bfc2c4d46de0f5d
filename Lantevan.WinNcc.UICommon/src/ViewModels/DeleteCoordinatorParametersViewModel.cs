using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Подтверждение удаления координаторов с параметром удаления пользователей, зарегистрированных только на них.
    /// </summary>
    public class DeleteCoordinatorParametersViewModel : SettingsMessageBoxViewModel
    {
        public DeleteCoordinatorParametersViewModel()
        {
            ViewModelTemplate = "DeleteCoordinatorOptionsTemplate";
            YesButtonText = Resources.DeleteCoordinators;
            IsNoButtonVisible = false;
            IsCancelButtonVisible = true;
        }

        /// <summary>
        /// Удалять пользователей, зарегистрированных только на удаляемых узлах (настройка операций с объектами).
        /// </summary>
        public bool DeleteSingleUsers
        {
            get
            {
                var objectOptions = manager.ObjectOptionsSection;
                return objectOptions != null && objectOptions.DeleteUserOnNetworkNode;
            }
            set
            {
                var objectOptions = manager.ObjectOptionsSection;
                if (objectOptions == null)
                    return;

                objectOptions.DeleteUserOnNetworkNode = value;
                Notify("DeleteSingleUsers");
            }
        }
    }
}
