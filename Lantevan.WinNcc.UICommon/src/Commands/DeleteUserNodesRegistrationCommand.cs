namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда удаления пользователя с выбранных сетевых узлов (список узлов в свойствах пользователя).
    /// Удаление идет через RemoveLinks: пользователь и узлы дают запрос RemoveUserFromNetworkNodeRequest.
    /// </summary>
    public class DeleteUserNodesRegistrationCommand : DeleteLinkCommand
    {
        public DeleteUserNodesRegistrationCommand()
        {
            WarningDescription = Properties.Resources.DeleteUserFromSelectedNodes;
        }
    }
}
