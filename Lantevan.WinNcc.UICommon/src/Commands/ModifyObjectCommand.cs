using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Представляет команду, модифицирующую объект.
    /// </summary>
    public class ModifyObjectCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// 180000 ms, that is 3 minutes to wait for the server to confirm.
        /// </summary>
        private const int WaitTimeout = 180000;

        private TaskCompletionSource<bool> operationResult;

        /// <summary>
        /// Запускает асинхронное выполнение команды.
        /// </summary>
        /// <param name="model">Вид с моделью данных.</param>
        /// <returns>Задача с результатом выполнения.</returns>
        public async Task<bool> ExecuteAsync(TabbedViewModel model)
        {
            // Set before validation. The finally block clears it on every path, including
            // validation failure and exceptions.
            model.ModificationInProgress = true;

            try
            {
                List<string> validationErrors = model.GetValidationErrors().ToList();
                if (validationErrors.Count > 0)
                {
                    // On validation errors nothing is saved and the method returns false.
                    var vm = new ValidationErrorMessageBoxViewModel(validationErrors) { ShowAdditionalInfo = true };
                    CustomMessageBox.Show(vm, 400);
                }
                else
                {
                    // A fresh completion source is made for each save, before SaveData, so that
                    // later done or error messages complete this save's wait.
                    operationResult = new TaskCompletionSource<bool>();
                    SaveDataResult saveDataResult = model.SaveData();

                    StartOperation(model);
                    // A save that is not pending has its result already and waits for no server
                    // confirmation.
                    if (!saveDataResult.IsPending())
                    {
                        return saveDataResult.IsSuccessed();
                    }

                    // Kept so that the timeout warning names the request.
                    requestId = saveDataResult.RequestId;
                    return await WaitOperationComplete();
                }

                return false;
            }
            finally
            {
                // This calls the base method, not the override, so this cleanup does not complete
                // operationResult.
                base.OnOperationDone();
                model.ModificationInProgress = false;
            }
        }

        /// <summary>
        /// Выполняет команду и ожидает её завершения.
        /// </summary>
        /// <param name="parameter">Вид с моделью данных.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // Blocks the caller until the save finishes or the 3-minute wait runs out. The UI
            // queue keeps running meanwhile, so the awaits and the completion events get through.
            var task = ExecuteAsync(parameter as TabbedViewModel);
            var frame = new DispatcherFrame();
            task.ContinueWith(t => frame.Continue = false);
            Dispatcher.PushFrame(frame);
            task.Wait();
        }

        /// <summary>
        /// Переопределяет метод, вызываемый при обработке сообщения, полученного из клиента событий.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="args">Параметры события.</param>
        protected override void OnMessageReceived(object sender, MessageRecievedEventArgs args)
        {
            if (OperationStarted)
            {
                // Only errors arriving while an operation is started end the wait, and they end it
                // with false.
                if (args.MessageType == MessageType.Error)
                {
                    operationResult.SetResult(false);
                }
            }

            base.OnMessageReceived(sender, args);
        }

        /// <summary>
        /// Переопределяет метод, вызываемый при завершении операции.
        /// </summary>
        protected override void OnOperationDone()
        {
            // Completion reported by the operation ends the wait with true.
            operationResult.SetResult(true);
            base.OnOperationDone();
        }

        private async Task<bool> WaitOperationComplete()
        {
            // Whichever finishes first wins. If the delay wins, the result is false and a warning
            // is logged.
            var waitOperationComplete = await Task<bool>.WhenAny(operationResult.Task, Task.Delay(WaitTimeout));

            if (waitOperationComplete == operationResult.Task)
            {
                // The task has already completed, so Result does not block here.
                return operationResult.Task.Result;
            }

            WinNccLogger.WriteWarning(
                $"Время ожидания операции истекло: requestId={requestId}",
                "Events");

            return false;
        }
    }
}
