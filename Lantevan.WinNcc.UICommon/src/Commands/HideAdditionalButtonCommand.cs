/*
 * Hides one more of the extra buttons on a CustomListBox passed as the command parameter. It
 * lowers the box's VisibleItems count by one and redraws the box.
 */
using Lantevan.WinNcc.UICommon.CustomControl;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда, отвечающая за скрытие дополнительных кнопок.
    /// </summary>
    public class HideAdditionalButtonCommand : CommandBase
    {
        #region Constructors (1)

        /// <summary>
        /// Конструктор.
        /// </summary>
        public HideAdditionalButtonCommand()
        {
            ParameterType = CommandParameterType.None;
        }
        #endregion Constructors 

        #region Methods (2)
        // Protected Methods (2) 

        protected override bool CanExecuteCommand(object parameter)
        {
            var owner = parameter as CustomListBox;
            if (owner==null)
            {
                return false;
            }

            // The command is disabled at zero, so the count never goes below zero. Any parameter
            // that is not a CustomListBox also disables it.
            return (owner.VisibleItems > 0);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var owner = parameter as CustomListBox;
            if (owner == null)
            {
                return;
            }

            if (owner.VisibleItems > 0 )
            {
                owner.VisibleItems--;
                // Invalidating makes the list box render again with the lower count.
                owner.InvalidateVisual();
            }
        }
        
        #endregion Methods 
    }
}
