namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда-разделитель.
    /// </summary>
    public class EmptyCommand : CommandBase
    {
        public EmptyCommand()
        {
            // Marks this command as a menu separator; executing it does nothing.
            IsSeparatorCommand = true;
        }

        /// <summary>
        /// Выполнение логики команды.
        /// </summary>
        protected override void ExecuteCommand(object parameter)
        {
        }
    }
}
