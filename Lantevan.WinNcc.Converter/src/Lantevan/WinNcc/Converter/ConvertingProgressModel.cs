using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Converter
{
    /// <summary>
    /// Модель хода конвертации: запускает <see cref="DbConverter"/> и собирает его сообщения для окна прогресса.
    /// </summary>
    internal class ConvertingProgressModel : INotifyPropertyChanged
    {
        private readonly string connectionString;

        private readonly Dispatcher dispatcher;

        private readonly string dosNccFolder;

        private bool isCompleted;

        /// <summary>
        /// The dispatcher must belong to the thread that owns Messages. Every change to Messages
        /// and IsCompleted goes through it.
        /// </summary>
        public ConvertingProgressModel(string dosNccFolder, string connectionString, Dispatcher dispatcher)
        {
            this.dosNccFolder = dosNccFolder;
            this.connectionString = connectionString;
            this.dispatcher = dispatcher;
            Messages = new ObservableCollection<MessageEventArgs>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Конвертация завершена (успешно или с ошибкой).
        /// </summary>
        public bool IsCompleted
        {
            get { return isCompleted; }
            private set
            {
                isCompleted = value;
                // The handler is copied first, so an unsubscribe on another thread between the
                // check and the call cannot leave it null.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("IsCompleted"));
                }
            }
        }

        /// <summary>
        /// Сообщения конвертора в порядке поступления.
        /// </summary>
        public ObservableCollection<MessageEventArgs> Messages { get; private set; }

        /// <summary>
        /// Выполняет конвертацию (вызывается в фоновом потоке); на время работы ставит блокировку БД.
        /// </summary>
        public void Convert()
        {
            // This method never lets an exception escape. Any failure becomes a CriticalError
            // message, and IsCompleted is set in every case.
            try
            {
                AddMessage(new MessageEventArgs(messageType: ConverterMessageType.Information, message: Properties.Resources.ConvertationStarted));
                using (var converter = new DbConverter(connectionString, dosNccFolder))
                {
                    converter.ConvertorMessageGenerated += (sender, e) => AddMessage(e);
                    // If SetDbBlock throws, the inner try is never entered and ClearDbBlock is not
                    // called. Once it succeeds, the block is cleared even when Convert throws.
                    converter.SetDbBlock();
                    try
                    {
                        converter.Convert();
                    }
                    finally
                    {
                        converter.ClearDbBlock();
                    }

                    // A step counts as failed when its error count is positive. For example, step
                    // A with 0 errors and step B with 3 give a warning that names only B.
                    var failedSteps = converter.GetErrorsResult().Where(result => result.Item2 > 0).Select(result => result.Item1).ToList();
                    AddMessage(failedSteps.Count == 0
                        ? new MessageEventArgs(messageType: ConverterMessageType.Successful, message: Properties.Resources.ConvertationCompletedSuccessfully)
                        : new MessageEventArgs(messageType: ConverterMessageType.Warning, message: string.Format(Properties.Resources.errorsOccuredOnFollowingSteps, string.Join(", ", failedSteps))));
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                AddMessage(new MessageEventArgs(messageType: ConverterMessageType.CriticalError, message: Properties.Resources.ConvertationErrorSeeLog + " " + ex.Message));
            }
            finally
            {
                // This runs in finally so the window learns of completion after success, warnings
                // or a crash. Invoke waits until the flag has been set on the UI thread.
                dispatcher.Invoke(new Action(() => IsCompleted = true));
            }
        }

        /// <summary>
        /// Сохраняет журнал сообщений в текстовый файл.
        /// </summary>
        /// <param name="fileName">Имя файла.</param>
        public void SaveLogToFile(string fileName)
        {
            // Each line holds the date, message type and text separated by tabs, with the date in
            // the current culture's general format. An existing file is overwritten.
            File.WriteAllLines(fileName, Messages.Select(m => string.Format("{0:G}\t{1}\t{2}", m.OperationDoneDateTime, m.MessageType, m.Message)));
        }

        private void AddMessage(MessageEventArgs message)
        {
            // BeginInvoke queues the add without making the worker thread wait for the UI thread.
            dispatcher.BeginInvoke(new Action(() => Messages.Add(message)));
        }
    }
}
