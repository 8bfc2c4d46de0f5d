
namespace Lantevan.WinNcc.UICommon.Commands.HelpCommands
{
    /// <summary>
    /// Команда вызова справки по разделу.
    /// </summary>
    public class ShowHelpContentCommand : ShowHelpCommandBase
    {
        /// <summary>
        /// Инициализирует экземпляр <see cref="ShowHelpContentCommand"/>.
        /// </summary>
        public ShowHelpContentCommand()
            : base(HelpNavigator.TableOfContents)
        {
        }
    }
}
