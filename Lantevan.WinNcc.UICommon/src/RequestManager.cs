using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Timers;
using System.Windows;
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Unity;
using Timer = System.Timers.Timer;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Класс, определяющий действия, связанные с регистрацией запроса на сервер
    /// </summary>
    /// <remarks>
    /// По умолчанию, при регистрации запроса запускается таймер, который по истечении 30 секунд выводит окно об отсутствии связи.
    /// </remarks>
    public class RequestManager : IRequestManager, IDisposable
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        public RequestManager()
        {
            // The timer ticks every Interval seconds (30 * 1000 = 30000 ms) on a thread-pool
            // thread. That is why every UI action below goes through the dispatcher.
            requestCache = new ConcurrentDictionary<Guid, DateTime>();
            timer = new Timer(Interval * 1000);
            timer.Elapsed += OnTimerElapsed;
            timer.Start();
        }

        /// <summary>
        /// Регистрация запроса в кеше без регистрации ожидающих объектов
        /// </summary>
        /// <param name="requestId">Идентификатор запроса</param>
        public void AddRequest(Guid requestId)
        {
            requestCache.TryAdd(requestId, DateTime.Now);
        }

        /// <summary>
        /// Прерывание запроса и разблокировка окон
        /// </summary>
        /// <param name="requestId">Идентификатор запроса</param>
        public void BreakRequest(Guid requestId)
        {
            // Unknown ids are ignored, and the dialog handling below still runs.
            if (requestCache.ContainsKey(requestId))
            {
                DateTime dateTime;
                requestCache.TryRemove(requestId, out dateTime);
            }

            // Unlike RemoveRequest, this does not close the dialog. It only switches the dialog to
            // its completed state, and only once no requests remain.
            BreakWaitingDialog();
        }

        public void UpdateWaitingDialog()
        {
            // The dispatcher is pushed only while the waiting dialog is shown.
            if (isWaitingWindowShown)
            {
                DispatcherHelper.PushDispatcher();
            }
        }

        /// <summary>
        /// Закрывает диалоговое окно ожидания ответа от сервера.
        /// </summary>
        public void CloseWaitingDialog()
        {
            if (isWaitingWindowShown)
            {
                // The flag is cleared before the close is queued, so a repeated call does not
                // queue a second close, and the next timer tick may open a new dialog.
                isWaitingWindowShown = false;

                // The dialog is closed asynchronously on the UI thread, because callers can be on
                // the timer thread.
                Application.Current.Dispatcher.InvokeAsync
                    (() =>
                {

                    if (waitingDialog != null)
                    {
                        waitingDialog.Close();
                    }
                   
                }, System.Windows.Threading.DispatcherPriority.Normal);

                
            }
        }

        /// <summary>
        /// Останавливает таймер и закрывает окно ожидания
        /// </summary>
        public void Dispose()
        {
            if (timer != null)
            {
                timer.Stop();
                timer.Elapsed -= OnTimerElapsed;
            }

            CloseWaitingDialog();
        }

        /// <summary>
        /// Удаляет запрос из зарегистрированных
        /// </summary>
        /// <remarks>Удаляет запрос из зарегистрированных, если предыдущий запрос не пришел в ожидаемое время ранее -  выполняется разблокировка окна</remarks>
        /// <param name="requestId">Идентификатор запроса</param>
        public void RemoveRequest(Guid requestId)
        {
            if (requestCache.ContainsKey(requestId))
            {
                DateTime dateTime;
                requestCache.TryRemove(requestId, out dateTime);
            }

            CloseWaitingDialog();
        }

        /// <summary>
        /// Обрабатывает ошибку, определённую, как WinNccSessionIsAbortedException.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void ShowSessionAbortError()
        {
            // A non-null errorMessageViewModel also stops OnTimerElapsed from opening the waiting
            // dialog. The Synchronized attribute lets only one caller build and show the message
            // box.
            if (errorMessageViewModel == null)
            {
                errorMessageViewModel = new MessageBoxViewModel
                {
                    ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                    IsYesButtonVisible = true,
                    YesButtonText = Properties.Resources.CloseProgramm,
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = false,
                    Caption = Properties.Resources.ApplicationTitle,
                    Message = Properties.Resources.SessionIsTerminated,
                    Description = Properties.Resources.HaveToRestartApplicationToContinue,
                    ShowAdditionalInfoInExpander = false,
                    ShowAdditionalInfo = true
                };

                // The waiting dialog is closed first so it does not stay open alongside the
                // session message.
                CloseWaitingDialog();

                DispatcherHelper.Invoke((Action)(() =>
                {
                    CustomMessageBox.Show(errorMessageViewModel, MessageBoxWidth);
                    // The process exits with code 0 once Show returns, so nothing after this line
                    // runs.
                    Environment.Exit(0);
                }));
            }
        }

        /// <summary>
        /// Если не осталось ожидающих запросов, переводит окно ожидания в завершённое состояние и позволяет его закрыть
        /// </summary>
        private void BreakWaitingDialog()
        {
            // The snapshot keeps the emptiness test from depending on concurrent adds and removes.
            var requests = requestCache.ToDictionary(entry => entry.Key,
                                               entry => entry.Value);

            if (isWaitingWindowShown && !requests.Any())
            {
                Application.Current.Dispatcher.InvokeAsync
                    (() =>
                    {
                        // Both fields are set only by OnTimerElapsed. Before the first
                        // lost-connection dialog is shown, they are null and nothing happens.
                        if (contextWaitingView != null && waitingViewModel != null)
                        {
                            contextWaitingView.IsWaitingCompleted = true;
                            waitingViewModel.OkCommand.IsVisible = true;
                            // The OK button is made visible only here, once all requests have been
                            // answered, and it closes the dialog.
                            waitingViewModel.OkCommand.ExecuteDelegate =  o =>
                            {
                                CloseWaitingDialog();
                            };
                        }
                    }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Запускается при срабатывании таймера счетчика запроса на сервер,
        /// в случае, если запрос по каким-то причинам не выполнился и время ожидания запроса превысило
        /// установленные пределы, выводится диалоговое окно с
        /// объявлением о потере связи.
        /// </summary>
        /// <param name="sender">Отправитель события</param>
        /// <param name="e">Параметры события <see cref="System.EventArgs"/>.</param>
        private void OnTimerElapsed(object sender, EventArgs e)
        {
            // The age comparison is strict. A request added at 10:00:00 is not late at a tick at
            // exactly 10:00:30, so at the latest it is caught at 10:01:00. The dialog therefore
            // appears 30 to 60 seconds after the request.
            var dateTimeNow = DateTime.Now;
            var requests = requestCache.ToDictionary(entry => entry.Key,
                                               entry => entry.Value);
            
            // No new dialog opens while one is already shown or after the session-terminated
            // message has been created.
            if (!isWaitingWindowShown && errorMessageViewModel == null)
            {
                //через 30 секунд после первого запроса появляется сообщение об ошибке
                var isAnyRequestUnanswered = requests.Any(request =>
                                                          request.Value + TimeSpan.FromSeconds(Interval) < dateTimeNow);

                if (isAnyRequestUnanswered)
                {
                    // The flag is set before the UI work is queued, so the next tick cannot create
                    // a second dialog.
                    isWaitingWindowShown = true;

                    contextWaitingView = new WaitingMessageBoxViewModel
                    {
                        WaitingReason = Resources.ConnectionToNccServerIsLost,
                        CompletedComment = Resources.TryAgainLater,
                        WaitingComment = string.Empty
                    };

                    waitingViewModel = new DialogPageViewModel
                    {
                        ContextView = contextWaitingView,
                        DialogTitle = Resources.ApplicationTitle,
                        CanResize = false,
                        ShowMaximizeButton = false,
                        ShowMinimizeButton = false,
                        ShowCloseButton = false,
                        SizeToContent = SizeToContent.WidthAndHeight
                    };

                    waitingViewModel.OkCommand.Name = Resources.close;
                    // OK stays hidden until BreakWaitingDialog finds no pending requests. Cancel
                    // and the window close button stay hidden, so the user cannot dismiss the
                    // dialog while waiting.
                    waitingViewModel.OkCommand.IsVisible = false;
                    waitingViewModel.CancelCommand.IsVisible = false;

                    Application.Current.Dispatcher.InvokeAsync
                    (() =>
                    {
                        // The dialog is created on the UI thread. waitingDialog is volatile
                        // because CloseWaitingDialog reads it from queued dispatcher work.
                        waitingDialog = DialogService.CreateDialog(waitingViewModel);
                        waitingDialog.ShowDialog(waitingViewModel);
                    });
                }
            }
        }

        /// <summary>
        /// Запрос диалоговыми окнами
        /// </summary>
        private IDialogService DialogService
        {
            get
            {
                // Resolved on every access, so it sees the current container after Reinitialize.
                // IDialogService must be registered there before the first timeout.
                return ModelsFactory.Container.Resolve<IDialogService>();
            }
        }

        private const int Interval = 30;
        private const double MessageBoxWidth = 400;
        private readonly ConcurrentDictionary<Guid, DateTime> requestCache;

        private readonly Timer timer;

        private WaitingMessageBoxViewModel contextWaitingView;
        private MessageBoxViewModel errorMessageViewModel;
        private bool isWaitingWindowShown;
        private volatile IDialog waitingDialog;

        private DialogPageViewModel waitingViewModel;
    }
}
