/*
 * Exposes an operation's log to the UI: its request Guid, the logged progress messages, flags for
 * viewing and saving events, and a save command. Every member here has only a getter.
 */
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon
{
    public interface IOperationLogViewModel : IViewModel,
                                               System.ComponentModel.INotifyPropertyChanged
    {
        bool CanViewEvents
        {
            get;
        }

        bool CanSaveEvents
        {
            get;
        }

        System.Collections.Generic.IEnumerable<OperationProgressLogMessage> Events
        {
            get;
        }
        
        System.Guid RequestId
        {
            get;
        }

        Commands.CommandBase SaveCommand
        {
            get;
        }
    }
}
