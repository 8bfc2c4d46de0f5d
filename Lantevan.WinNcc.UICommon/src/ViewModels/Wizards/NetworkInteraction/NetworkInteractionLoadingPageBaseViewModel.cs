using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Microsoft.Win32;
using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
	/// <summary>
	/// Представляет модель представления страницы визарда, на которой отображается статус выполнения операции импорта или загрузки данных.
	/// </summary>
	public abstract class NetworkInteractionLoadingPageBaseViewModel : WizardPageViewModel
	{
		#region Fields

		/// <summary>
		/// Only the progress handler turns this on, once the End state arrives; the save command
		/// reads it through CanExecuteDelegate, so saving stays unavailable until loading finishes.
		/// </summary>
		private bool canSaveLog;
		private uint currentIndex;
		private bool hasHandleErrors;
		private string information;
		private List<string> inconsistentDataMessages = new List<string>();
		/// <summary>
		/// Starts at 1 rather than 0, so a bound progress range has a non-zero maximum before the
		/// first progress event supplies the real count.
		/// </summary>
		private uint total = 1;

		#endregion

		#region Constructors

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		protected NetworkInteractionLoadingPageBaseViewModel()
		{
			HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
			// The list is still empty here, so this always sets false; the progress handler raises
			// it once an error count is reported.
			HasHandleErrors = inconsistentDataMessages.Any();
			PageTitle = Resources.LoadingNetworkInteraction;
			PageIcon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");
			ViewModelTemplate = "NetworkInteractionImportProcessingTemplate";
			Messages = new ObservableCollection<Tuple<DateTime, string>>();
			// Every navigation button is locked while the operation runs: Next is opened when the
			// End state arrives, and Back and Cancel only on a fatal error.
			AllowBack = false;
			AllowNext = false;
			AllowCancel = false;

			SaveLogCommand = new DelegateCommand
			{
				ExecuteDelegate = SaveToFileExecuteCommand,
				CanExecuteDelegate = o => canSaveLog
			};
		}

		#endregion

		#region Properties

		/// <summary>
		/// Возвращает или задает номер сетевого объекта, который обрабатывается в данный момент
		/// </summary>
		public uint CurrentIndex
		{
			get { return currentIndex; }
			set
			{
				currentIndex = value;
				Notify(() => CurrentIndex);
			}
		}

		/// <summary>
		/// Возвращает или задает признак того, что при обработке загрузки или импорта возникли ошибки
		/// </summary>
		public bool HasHandleErrors
		{
			get { return hasHandleErrors; }
			set
			{
				if (hasHandleErrors != value)
				{
					hasHandleErrors = value;
					Notify(() => HasHandleErrors);
				}
			}
		}

		/// <summary>
		/// Возвращает или задает информацию, отображаемую под индикатором в ходе импорта данных.
		/// </summary>
		public string Information
		{
			get { return information; }
			set
			{
				information = value;
				Notify(() => Information);
			}
		}

		/// <summary>
		/// Возвращает протокол выполнения операции (коллекция сообщений)
		/// </summary>
		public ObservableCollection<Tuple<DateTime, string>>
			Messages
		{
			get;
			private set;
		}

		/// <summary>
		/// Возвращает команду для сохранения протокола выполнения операции в файл
		/// </summary>
		public DelegateCommand SaveLogCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// Возвращает или задает общее количество  сетевых объектов, обработанных или обрабатываемых в данный момент
		/// </summary>
		public uint Total
		{
			get { return total; }
			set
			{
				total = value;
				Notify(() => Total);
			}
		}

		/// <summary>
		/// Возвращает или задает уникальный идентификатор отправленного операцией запроса
		/// </summary>
		protected Guid? RequestId { get; set; }

		#endregion

        #region Methods

        /// <summary>
        /// Добавляет сообщение в журнал
        /// </summary>
        /// <param name="args">Обрабатываемые аргументы прогресса/производительности операции</param>
        /// <param name="message">Сообщение</param>
        private void AddMessage(WorkProgressChangedEventArgs args, string message)
        {
            Messages.Add(new Tuple<DateTime, string>(args.MessageSentDateTime,
                String.Format("[{0:HH:mm:ss}]: {1}", args.MessageSentDateTime, message)));
        }

        /// <summary>
        /// Возвращает объединенный список строк несоответсвия (пользовательское, системное)
        /// </summary>
        private List<string> BuildInconsistentDataMessages()
        {
            // This is a hard cast, so the page must sit in a wizard whose PageContext is a
            // NetworkInteractionLoadImportWizardContext; another context type throws
            // InvalidCastException when the Start state arrives.
            var modelContext = (NetworkInteractionLoadImportWizardContext)PageContext;
            var inconsistentDataMessages = new List<string>();
            // Only the text (Item2) of each tuple is kept; the boolean flag is dropped, so both
            // kinds of message are logged the same way.
            inconsistentDataMessages.AddRange(modelContext.InconsistentDataMessages.Select(x => x.Item2));
            return inconsistentDataMessages;
        }

        /// <summary>
        /// Возвращает сообщение, формируемое в зависимости от состояния обработки
        /// </summary>
        /// <param name="args">Обрабатываемые аргументы прогресса/производительности операции</param>
        private string BuildMessage(WorkProgressChangedEventArgs args)
        {
            switch (args.WorkState)
            {
                case WorkState.WorkStarted:
                    return Resources.StartOfLoading;
                case WorkState.WorkCompleted:
                    // The count is appended directly to the resource text, so with 3 errors the
                    // line is the resource string followed by "3".
                    return args.ErrorsCount > 0
                        ? Resources.LoadingCompletedNumberOfErrors + args.ErrorsCount
                        : Resources.LoadingCompletedThereIsNoErrors;
                default:
                    // Intermediate states with no text return null, and the caller skips them, so
                    // the log gets no empty lines.
                    return String.IsNullOrEmpty(args.Message) ? null : args.Message;
            }
        }

        /// <summary>
        /// Обрабатывает сообщения о произошедших событиях
        /// </summary>
        /// <param name="sender">Объект-источник события</param>
        /// <param name="e">Данные, описывающие событие</param>
        protected override void OnMessageRecieved(object sender, MessageRecievedEventArgs e)
        {
            // Progress and message events are broadcast for every request; only those carrying
            // this page's RequestId are handled. Before RequestId is set, only events with a null
            // RequestId would get through.
            if (e.RequestId != RequestId)
            {
                return;
            }

            if (e.MessageType == MessageType.Error)
            {
                Messages.Add(new Tuple<DateTime, string>(e.MessageSentDateTime,
                    String.Format(Resources.Error, e.MessageSentDateTime, e.Message)));

                // Only a fatal error unlocks Back and Cancel; a plain error just adds a log line
                // and leaves the page waiting for the End state.
                if (e.MessageType == MessageType.Error)
                {
                    Description = Resources.OperationExecutionTemporaryBlocked;
                    AllowBack = true;
                    AllowCancel = true;
                }
            }
            else if (e.MessageType == MessageType.Information)
            {
                Messages.Add(new Tuple<DateTime, string>(e.MessageSentDateTime,
                    String.Format(Resources.LoadingImportInformation, e.MessageSentDateTime, e.Message)));
            }
        }

        /// <summary>
        /// Обрабатывает изменения в ходе выполнения операции
        /// </summary>
        /// <param name="sender">Объект, инициировавший событие</param>
        /// <param name="args">Аргументы события</param>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            if (args.RequestId != RequestId)
            {
                return;
            }

            Total = args.TotalCount;
            CurrentIndex = args.CurrentIndex;

            Information = args.WorkState != WorkState.WorkCompleted
                ? Resources.WaitIncomingImportInformationIsProcessing
                : String.Empty;

            // Inconsistency messages are logged once, at Start, ahead of the start message, so
            // they appear first in the saved log with the Start timestamp.
            if (args.WorkState == WorkState.WorkStarted)
            {
                // Сбор сообщений о несоответсвиях перед загрузкой
                inconsistentDataMessages = BuildInconsistentDataMessages();
                if (inconsistentDataMessages.Any())
                {
                    foreach (var message in inconsistentDataMessages)
                    {
                        AddMessage(args, message);
                    }
                }
            }

            // The flag only ever moves from false to true; a later event with zero errors does not
            // clear it.
            if (args.ErrorsCount > 0 && !hasHandleErrors)
            {
                HasHandleErrors = true;
            }

            var buildMessage = BuildMessage(args);
            if (!String.IsNullOrEmpty(buildMessage))
            {
                AddMessage(args, buildMessage);
            }

            // The End state is the only place that enables Next and log saving; if End never
            // arrives, the page stays locked unless a fatal error unlocks Back and Cancel.
            if (args.WorkState == WorkState.WorkCompleted)
            {
                AllowNext = true;
                canSaveLog = true;
            }
        }

        /// <summary>
        /// Обрабатывает вызов команды сохранения протокола в файл
        /// </summary>
        /// <param name="o">Выбранный объект</param>
        private void SaveToFileExecuteCommand(object o)
        {
            var dialog = new SaveFileDialog
            {
                DefaultExt = "txt",
                CheckPathExists = true,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                AddExtension = true,
                Filter = Resources.TextFileTypes2,
                OverwritePrompt = true,
                FileName = String.Format("{0:yyyyMMddHHmm}", DateTime.Now)
            };

            if (dialog.ShowDialog() == true)
            {
                // false means an existing file is overwritten, not appended to. Only the formatted
                // text (Item2) is written, one message per line.
                using (var stream = new StreamWriter(dialog.FileName, false))
                {
                    foreach (var message in Messages)
                    {
                        stream.WriteLine(message.Item2);
                    }
                }
            }
        }

        #endregion
	}
}
