
namespace Lantevan.WinNcc.UICommon.Commands.HelpCommands
{
    /// <summary>
    /// Команда вызова окна указателя.
    /// </summary>
    public class ShowHelpPointerCommand : ShowHelpCommandBase
    {
        /// <summary>
        /// Инициализирует экземпляр <see cref="ShowHelpPointerCommand"/>.
        /// </summary>
        public ShowHelpPointerCommand()
            : base(HelpNavigator.Index)
        {
        }
    }
}
