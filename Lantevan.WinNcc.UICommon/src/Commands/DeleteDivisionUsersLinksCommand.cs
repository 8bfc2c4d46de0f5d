namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>
    /// Команда удаления связи с подразделением
    /// </summary>
    public class DeleteDivisionUsersLinksCommand : DeleteLinkCommand
    {
        /// <summary>
        /// Вывести диалоговое окно запроса подтверждения на удаление
        /// </summary>
        /// <param name="caption">Заголовок в диалоговом окне подтверждения</param>
        /// <returns>True - подтверждено, False - отменено пользователем, null - закрыто пользователем</returns>
        protected override bool? ShowApproveDialog(string caption)
        {
            // No cancel or visibility flags are set, unlike the base dialog, so which buttons
            // appear depends on MessageBoxViewModel defaults. The No button carries the cancel
            // text, and its false result aborts the deletion.
            var viewModel = new MessageBoxViewModel
                {
                    Caption = string.Empty,
                    Message = Properties.Resources.LinkesWithSelectedUsersWillBeDeleted,
                    YesButtonText = Properties.Resources.delete,
                    NoButtonText = Properties.Resources.cancel
                };

            return CustomMessageBox.Show(viewModel, 400);
        }
    }
}
