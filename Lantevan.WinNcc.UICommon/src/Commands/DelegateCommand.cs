/*
 * A CommandBase whose can-execute check, event handling and execution can each be plugged in as a
 * settable delegate, with the base behaviour used wherever no delegate is set.
 */
using System;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DelegateCommand : CommandBase
    {
        public Func<object, bool> CanExecuteDelegate { get; set; }

        public Action<VipNetEventArgs> EventsOccuredDelegate { get; set; }

        public Action<object> ExecuteDelegate { get; set; }

        protected override bool CanExecuteCommand(object parameter)
        {
            if (CanExecuteDelegate != null)
            {
                return CanExecuteDelegate(parameter);
            }
            return base.CanExecuteCommand(parameter);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            // A set handler replaces the base event handling entirely: the early return means
            // base.OnEventsOccured is not called.
            if (EventsOccuredDelegate != null)
            {
                EventsOccuredDelegate(vipNetEventArgs);
                return;
            }
            base.OnEventsOccured(sender, vipNetEventArgs);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // With no ExecuteDelegate, execution does nothing, while the other two hooks fall back
            // to the base class.
            if (ExecuteDelegate != null)
            {
                ExecuteDelegate(parameter);
            }
        }
    }
}
