/*
 * Extends WPF's ICommand with the settings a menu, toolbar or dialog reads to show a command, plus
 * the view model it acts on and a dialog service. Most members have both getters and setters.
 * DialogService and IsExecuting have only getters, so their values come from the implementing
 * class.
 */
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public interface ICommandBase:ICommand
    {
        bool AddSeparatorAfterSelf 
        { 
            get;
            set;
        }
        
        string AutomationId
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as IViewModel, so any view model implementing that interface can be assigned as
        /// the command's context.
        /// </summary>
        IViewModel CommandContext
        {
            get;
            set;
        }

        string DialogIcon
        {
            get;
            set;
        }

        /// <summary>
        /// Сервис диалоговых окон
        /// </summary>
        IDialogService DialogService
        { 
            get;
        }

        string DialogTitle
        {
            get;
            set;
        }

        bool EnabledInReadOnlyState
        {
            get;
            set;
        }

        ImageSource Icon
        {
            get;
            set;
        }

        bool IsContextMenuCommand
        {
            get;
            set;
        }

        bool IsExecuting
        {
            get;
        }

        bool IsToolBarCommand
        {
            get;
            set;
        }
        
        bool IsVisible
        {
            get;
            set;
        }
        
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// A CommandParameterType value: a collection, its selected item, a single value or no
        /// parameter.
        /// </summary>
        CommandParameterType ParameterType
        {
            get;
            set;
        }

        bool ReadOnly
        {
            get;
            set;
        }

        bool ShowOnlyText
        {
            get;
            set;
        }

        bool ShowIconAndText
        {
            get;
            set;
        }      
    }
}
