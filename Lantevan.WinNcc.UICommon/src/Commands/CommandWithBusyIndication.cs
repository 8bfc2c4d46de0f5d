/*
 * Shows a wait cursor while a derived command's server operation runs and, if the operation is
 * still running after a two-second delay, opens a modal progress dialog. StartOperation sets
 * OperationStarted and arms a one-shot timer. The timer's Elapsed handler builds BusyPage and
 * creates and shows the dialog on the UI thread through DispatcherHelper. A matching completion
 * event, a connection-restored or server-version message, or the global CanShowBusyIndicatorWindow
 * flag turning off all lead to CloseBusyDialog. CloseBusyDialog clears the flag, disposes the
 * timer and closes the windows on the dispatcher. Derived commands call StartOperation and then
 * store the service's request id in requestId, which OnEventsOccured compares against.
 */
using System.ComponentModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Lantevan.WinNcc.UICommon.Properties;
namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Базовый класс для всех операций (команд), которые требуют отобразить BusyIndicator.
    /// </summary>
    public abstract class CommandWithBusyIndication : CommandBase
    {
        private IViewModel model;
        private Timer openBusyIndicatorWindowTimer;
        /// <summary>
        /// Volatile because the flag is read by the timer's Elapsed handler on a thread-pool thread
        /// and written from the UI thread and from event handlers.
        /// </summary>
        private volatile bool operationStarted;

        public CommandWithBusyIndication()
        {
            // PropertyChangedEventManager holds the subscription weakly, so ClientGlobalParams
            // does not keep this command alive; only changes of CanShowBusyIndicatorWindow are
            // delivered.
            PropertyChangedEventManager.AddListener(ClientGlobalParams, this, "CanShowBusyIndicatorWindow");
        }

        /// <summary>
        /// Указывает,запущенна ли операция с обозначением выполнения процесса
        /// </summary>
        public bool OperationStarted
        {
            get { return operationStarted; }
            set { operationStarted = value; }
        }

        /// <summary>
        /// Родительское окно.
        /// </summary>
        public IDialog Owner { get; set; }

        /// <summary>
        /// Окно с бесконечным индикатором загрузключ.
        /// </summary>
        protected IDialog BusyDialog { get; set; }

        /// <summary>
        /// Окно с бесконечным индикатором загрузключ.
        /// </summary>
        protected DialogPageViewModel BusyPage { get; set; }

        /// <summary>
        /// Показывает открыто ли окно с индикатором загрузки.
        /// </summary>
        protected bool IsBusyWindowShown { get; set; }


        /// <summary>
        /// Указывает, нужно ли показывать BusyIndicationWindow (может быть переопределен наследниками)
        /// </summary>
        protected virtual bool ShowBusyWindow { get { return true; } }

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            if (OperationStarted)
            {
                // Completion needs both the request id of this command's call and at least one
                // composite object or association event in the batch; other events for the same
                // request leave the busy state on.
                if ((vipNetEventArgs.RequestId == requestId) &&
                    vipNetEventArgs.EventsData.Any(
                        ev => (ev is CompositeObjectEventData) || (ev is CompositeAssociationEventData)))
                {
                    OnOperationDone();
                }
            }

            // The base handler runs for every event, whether or not the operation just finished.
            base.OnEventsOccured(sender, vipNetEventArgs);
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // Disables the command while an operation is pending, so a second StartOperation
            // cannot replace the running timer.
            if (OperationStarted)
            {
                return false;
            }

            return base.CanExecuteCommand(parameter);
        }

        protected override void OnGlobalParamsPropertyChanged()
        {
            // Only the flag turning off closes the dialog; turning it on again does not reopen
            // anything.
            if (!ClientGlobalParams.CanShowBusyIndicatorWindow)
            {
                CloseBusyDialog();
            }
        }

        protected override void OnMessageReceived(object sender, MessageRecievedEventArgs args)
        {
            // Outside a pending operation these messages are ignored. The base handler is not
            // called here.
            if (OperationStarted)
            {
                //Если получили ошибку о том что соединение восстановлено то закрываем окна
                if (args.MessageType == MessageType.BrokenConnectionRestored || args.MessageType == MessageType.UnableToGetServerVersion)
                {
                    Mouse.OverrideCursor = null;
                    CloseBusyDialog();
                }
            }
        }

        /// <summary>
        /// Осуществляет закрытие диалога загрузки при получении ответа.
        /// </summary>
        protected virtual void OnOperationDone()
        {
            Mouse.OverrideCursor = null;
            CloseBusyDialog();
        }

        /// <summary>
        /// Запускает операцию с отображением индикатора загрузки.
        /// </summary>
        /// <param name="model">Данные, для которых отображается busy-индикатор.</param>
        protected void StartOperation(IViewModel model = null)
        {
            // Remembered so that SetCursorToNull can later clear this model's cursor as well.
            this.model = model;
            if (ClientGlobalParams.CanShowBusyIndicatorWindow)
            {
                OperationStarted = true;
                Mouse.OverrideCursor = Cursors.Wait;
                // AutoReset false makes the timer fire once, 2000 ms after start. An operation
                // that finishes sooner stops it in CloseBusyDialog, so only the wait cursor is
                // seen.
                openBusyIndicatorWindowTimer = new Timer { AutoReset = false, Interval = 2000 };
                openBusyIndicatorWindowTimer.Elapsed += OpenBusyIndicatorWindowTimer_Elapsed;
                openBusyIndicatorWindowTimer.Start();
            }
            else
            {
                // With the busy window disallowed, OperationStarted stays false. The command
                // therefore remains executable, and OnEventsOccured never calls OnOperationDone
                // for it.
                SetCursorToNull();
            }
        }

        /// <summary>
        /// Unhooks and disposes the timer but leaves the field pointing at the disposed instance.
        /// </summary>
        protected void StopTimer()
        {
            if (openBusyIndicatorWindowTimer != null)
            {
                openBusyIndicatorWindowTimer.Stop();
                openBusyIndicatorWindowTimer.Elapsed -= OpenBusyIndicatorWindowTimer_Elapsed;
                openBusyIndicatorWindowTimer.Dispose();
            }
        }

        private void CloseBusyDialog()
        {
            OperationStarted = false;
            StopTimer();
            // The shown state is captured and reset here, before the dispatcher callback runs, so
            // the callback acts on the state at the moment of closing.
            bool closeBusyDialog = IsBusyWindowShown;
            IsBusyWindowShown = false;
            DispatcherHelper.Invoke(() => CloseDialogCore(closeBusyDialog), DispatcherPriority.Normal);
        }

        private void CloseDialogCore(bool closeBusyDialog)
        {
            // A shown busy window is closed directly; otherwise any existing BusyPage gets a true
            // dialog result instead. Owner is closed in both cases.
            if (closeBusyDialog)
            {
                if (BusyDialog != null)
                {
                    BusyDialog.Close();
                }
            }
            else
            {
                if (BusyPage != null)
                {
                    BusyPage.SetDialogResut(true);
                }
            }

            if (Owner != null)
            {
                Owner.Close();
            }

            SetCursorToNull();
        }

        private void OpenBusyIndicatorWindowTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread after the delay. The operation may have ended in the
            // meantime, so all three conditions are checked again before any window is built.
            if (ClientGlobalParams.CanShowBusyIndicatorWindow && OperationStarted && ShowBusyWindow)
            {
                BusyPage = new DialogPageViewModel
                    {
                        ContextView = new SimpleMessageBoxViewModel
                            {
                                ViewModelTemplate = "ProgressDialogTemplate"
                            },
                        DialogTitle = Resources.ApplicationTitle,
                        CanResize = false,
                        ShowMaximizeButton = false,
                        ShowMinimizeButton = false,
                        ShowCloseButton = false,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };
                BusyPage.OkCommand.IsVisible = false;
                BusyPage.CancelCommand.IsVisible = false;
                // Set before the dispatcher call, so a CloseBusyDialog that runs in between treats
                // the window as shown and closes BusyDialog.
                IsBusyWindowShown = true;

                DispatcherHelper.Invoke(() =>
                                            {
                                                // While a CustomMessageBox is open, no second modal
                                                // window is stacked. The timer is restarted for
                                                // another two seconds, and the next tick builds a
                                                // new BusyPage.
                                                if (OperationStarted && IsModalMessageShowing())
                                                {
                                                    openBusyIndicatorWindowTimer.Start();
                                                }
                                                else
                                                {
                                                    BusyDialog = DialogService.CreateDialog(BusyPage);
                                                    // The dialog object is created even if the operation
                                                    // ended during the dispatch, but it is shown only
                                                    // while OperationStarted is still true.
                                                    if (OperationStarted)
                                                    {
                                                        BusyDialog.ShowDialog(BusyPage);
                                                    }
                                                    else
                                                    {
                                                        SetCursorToNull();
                                                    }

                                                    StopTimer();
                                                }
                                            },
                                        DispatcherPriority.Normal);
            }
            else
            {
                // Conditions failed, so the timer is released without any window being shown.
                StopTimer();
            }
        }

        private bool IsModalMessageShowing()
        {
            // Application.Current.Windows is accessed from the dispatcher callback, so it is read
            // on the UI thread.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is CustomMessageBox)
                {
                    return true;
                }
            }

            return false;
        }

        private void SetCursorToNull()
        {
            // Clears the per-context and per-model cursors. Mouse.OverrideCursor is reset
            // separately by the callers.
            if (CommandContext != null)
            {
                CommandContext.Cursor = null;
            }

            if (model != null)
            {
                model.Cursor = null;
            }
        }
    }
}
