/*
 * A wizard page that creates the export and shows its progress. On load it sends an
 * InitialNetworkExportRequest for the combined node and user ids and keeps the request id.
 * Progress and error messages are then handled only when they carry that id. A completion report
 * without an earlier error makes the page fetch the export content, write it to
 * Context.ExportFilePath, notify the service and enable Next. Any failure shows an error dialog
 * and closes the wizard.
 */
using System;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    /// <summary>
    /// Модель представления страницы создания сетевого взаимодействия для выгрузки
    /// </summary>
    public class NetworkInteractionCreateExportPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Количество объектов, которые необходимо обработать
        /// </summary>
        private uint total = 1;

        /// <summary>
        /// Обработанное количество объектов
        /// </summary>
        private uint currentIndex;

        /// <summary>
        /// Информация о выполняемой операции
        /// </summary>
        private string progressDetails;

        /// <summary>
        /// Идентификатор запроса
        /// </summary>
        private Guid? requestId;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkInteractionCreateExportPageViewModel"/>.
        /// </summary>
        public NetworkInteractionCreateExportPageViewModel()
        {
            this.HelpTopicIdentifier = "Initiating_Partner_Network_Connection.htm";
            this.PageTitle = Resources.ExportSaving;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgCreateNetworkInteraction");
            this.ViewModelTemplate = "ShowProcessProgressTemplate";
            // Back and Cancel are never re-enabled in this class. Next is enabled only after the
            // file has been written and the service notified.
            this.AllowBack = false;
            this.AllowNext = false;
            this.AllowCancel = false;
        }

        /// <summary>
        /// Контекст создании взаимодействия
        /// </summary>
        public NetworkInteractionWizardContextForExport Context
        {
            get
            {
                return (NetworkInteractionWizardContextForExport)PageContext;
            }
        }

        /// <summary>
        /// Обработанное количество объектов
        /// </summary>
        public uint CurrentIndex
        {
            get
            {
                return currentIndex;
            }
            set
            {
                currentIndex = value;
                Notify("CurrentIndex");
            }
        }

        /// <summary>
        /// Информация о выполняемой операции
        /// </summary>
        public string ProgressDetails
        {
            get
            {
                return progressDetails;
            }
            set
            {
                progressDetails = value;
                this.Notify("ProgressDetails");
            }
        }

        /// <summary>
        /// Количество объектов, которые необходимо обработать
        /// </summary>
        public uint Total
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
                this.Notify("Total");
            }
        }

        /// <summary>
        /// Получить описание состояния процесса
        /// </summary>
        /// <param name="args">Параметры изменения выполнения работы</param>
        /// <returns>Описание состояния процесса</returns>
        private string GetProgressDetails(WorkProgressChangedEventArgs args)
        {
            // A completion report shows a fixed "finished" text; every other state shows the
            // message carried by the event.
            return
                args.WorkState == WorkState.WorkCompleted
                    ? Resources.OperationFinished
                    : args.Message;
        }

        /// <summary>
        /// Показать сообщение об ошибке
        /// </summary>
        /// <param name="errorMessage">Сообщение об ошибке</param>
        private void ShowErrorMessage(string errorMessage)
        {
            // Set before the dialog appears. OnProgressChanged checks it, so a completion report
            // after an error does not start the save.
            HasError = true;

            var messageBoxVM = new ValidationErrorMessageBoxViewModel
            {
                Caption = Resources.settingInternetworkInteraction,
                ShowAdditionalInfo = true,
                YesButtonText = Resources.BreakInstalling,
                Message = Resources.CantSaveExportInformation,
                Errors =
                            {
                                errorMessage
                            }
            };

            CustomMessageBox.Show(messageBoxVM, 400);

            //закрываем мастер
            dialogService.CloseActiveWizard();
        }

        /// <summary>
        /// Сохранить выгрузку в файл и изменить состояния сетевого взаимодействия
        /// </summary>
        private void SaveExportToTheFileAndModifyNetworkExportState()
        {
            try
            {
                //загружаем выгрузку в файл
                var exportData = ViewModel.service.GetExportFile(Context.Number.Value);

                // Without content nothing is written, the service is not notified and Next stays
                // disabled.
                if (!exportData.HasContent)
                {
                    this.ShowErrorMessage(
                        string.Format(Resources.FailedToGetContentsOfExportForNetwork, Context.Number));

                    return;
                }

                using (var file = File.OpenWrite(Context.ExportFilePath))
                {
                    // File.OpenWrite does not truncate an existing file. Clearing its length stops
                    // a shorter export from leaving trailing bytes of an older file behind.
                    file.SetLength(0);
                    file.Position = 0;

                    exportData.Content.CopyTo(file);
                }

                // выгрузка получена и сохранена, состояние сетевого взаимодействия измениться на "экспортировано"
                ViewModel.service.NotifyExportSaved(Context.Number.Value);

                this.AllowNext = true;
            }
            catch (Exception exc)
            {
                ShowErrorMessage(exc.Message);
            }
        }
        
        /// <inheritdoc />
        protected override void OnMessageRecieved(object sender, MessageRecievedEventArgs e)
        {
            if (e.MessageType == MessageType.Error)
            {
                // Only errors tied to this page's request count; the dialog then shows no extra
                // error text.
                if (requestId != null && e.RequestId == requestId.GetValueOrDefault())
                {
                    this.ShowErrorMessage(null);
                }
            }
        }

        /// <inheritdoc />
        protected override void OnPageLoadedProtected()
        {
            int[] users = Context.CurrentUsersCollection.Select(item => item.Id).ToArray();
            int[] nodes = Context.CurrentNetworkNodesCollection.Select(item => item.Id).ToArray();
            // Union merges the two id sets without duplicates. For example, nodes {3, 4} and users
            // {4, 9} give {3, 4, 9}.
            System.Collections.Generic.IEnumerable<int> nodeIdsForRegisteringUsers = nodes.Union(users);

            {
                var request = new InitialNetworkExportRequest(
                    Context.Number.Value, Context.OwnGateCoordinatorId.Value, Context.Name,
                    Context.Description, Context.Comment, nodeIdsForRegisteringUsers, ViewModel.service.SessionId);

                // The id is stored before the request is sent, so progress reports for it can
                // already be matched when they arrive.
                this.requestId = request.RequestId;

                RequestIdentifierCache.RequestIdentifiers.Add(requestId.Value);

                ViewModel.service.CreateInitialExportForNetwork(request);
            }
        }

        /// <inheritdoc />
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            if (requestId != null && args.RequestId == requestId.GetValueOrDefault())
            {
                this.ProgressDetails = this.GetProgressDetails(args);
                this.Total = args.TotalCount;
                this.CurrentIndex = args.CurrentIndex;

                // Saving starts only on completion, and only if no error has been shown for this
                // page.
                if (args.WorkState == WorkState.WorkCompleted && !HasError)
                {
                    this.SaveExportToTheFileAndModifyNetworkExportState();
                }
            }
        }
    }
}
