/*
 * Base class for commands that start a server operation and show a modal progress window until the
 * operation ends. OperationStarted, IsBusyWindowShown and BusyDialog are shared between the
 * dispatcher callback that shows the window and the handlers that close it. The window closes on
 * any of three signals: a composite event carrying this command's request id, an OperationCanceled
 * or OperationSucceeded message, or the global CanShowBusyIndicatorWindow flag turning false.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using System.Windows.Threading;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public abstract class CommandWithWaitingIndication : CommandBase
    {
        public bool OperationStarted { get; set; }

        protected IDialog BusyDialog { get; set; }

        protected DialogPageViewModel BusyPage { get; set; }

        public CommandWithWaitingIndication()
        {
            // Subscribes through the WPF weak event manager, so the global params object does not
            // keep the command alive.
            PropertyChangedEventManager.AddListener(ClientGlobalParams, this, "CanShowBusyIndicatorWindow");
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            // An event counts only while an operation runs and only for this command's request id.
            // It must also contain at least one composite object or association item. The base
            // handler runs in every case.
            if (OperationStarted && vipNetEventArgs.RequestId == requestId)
            {
                if (vipNetEventArgs.EventsData.Any(ev => ev is CompositeObjectEventData || ev is CompositeAssociationEventData))
                {
                    OnOperationDone();
                }
            }
            base.OnEventsOccured(sender, vipNetEventArgs);
        }

        protected override void OnGlobalParamsPropertyChanged()
        {
            if (!ClientGlobalParams.CanShowBusyIndicatorWindow)
                CloseBusyDialog();
        }

        protected override void OnMessageReceived(object sender, MessageRecievedEventArgs args)
        {
            if (OperationStarted)
            {
                // Unlike events, these messages close the window without any request id check.
                if (args.MessageType == EventHandling.Common.MessageType.OperationCanceled || args.MessageType == EventHandling.Common.MessageType.OperationSucceeded)
                {
                    CloseBusyDialog();
                }
            }
        }

        protected virtual void OnOperationDone()
        {
            CloseBusyDialog();
        }

        protected bool IsBusyWindowShown { get; set; }

        protected void StartOperation()
        {
            // When busy windows are not allowed, OperationStarted stays false. Events and messages
            // are then ignored, and CloseBusyDialog does nothing.
            if (!ClientGlobalParams.CanShowBusyIndicatorWindow)
                return;

            OperationStarted = true;
            if (ClientGlobalParams.CanShowBusyIndicatorWindow)
            {
                BusyPage = new DialogPageViewModel
                {
                    ContextView = new SimpleMessageBoxViewModel()
                    {
                        ViewModelTemplate = "ProgressDialogTemplate"
                    },
                    DialogTitle = Properties.Resources.ApplicationTitle,
                    CanResize = false,
                    ShowMaximizeButton = false,
                    ShowMinimizeButton = false,
                    ShowCloseButton = false,
                    SizeToContent = SizeToContent.WidthAndHeight
                };

                BusyPage.OkCommand.IsVisible = false;
                BusyPage.CancelCommand.IsVisible = false;

                // The window is created later on the dispatcher. If the operation has already
                // finished by then, the dialog is created but never shown.
                Application.Current.Dispatcher.InvokeAsync(() => 
                    {
                        BusyDialog = DialogService.CreateDialog(BusyPage);
                        if (OperationStarted)
                        {
                            // The flag is set before showing, so a close that arrives afterwards
                            // knows there is a window to dismiss.
                            IsBusyWindowShown = true;
                            BusyDialog.ShowDialog(BusyPage);
                        }
                    },
                    DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// The method can be called more than once: it clears OperationStarted first, so a repeated
        /// call returns at once. The dialog result is set only for a window that was actually
        /// shown.
        /// </summary>
        private void CloseBusyDialog()
        {
            if (!OperationStarted)
                return;

            OperationStarted = false;

            if (IsBusyWindowShown)
            {
                IsBusyWindowShown = false;
                DispatcherHelper.Invoke(new Action(() =>
                {
                    if (BusyDialog != null)
                        BusyDialog.SetDialogResult(true);
                }),
                DispatcherPriority.Normal);
            }
        }
    }
}
