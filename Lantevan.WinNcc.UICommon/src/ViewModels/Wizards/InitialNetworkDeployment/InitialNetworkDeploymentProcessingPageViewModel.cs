/*
 * Runs the actual deployment and shows its progress. When the page loads, it builds a request from
 * the values collected in the shared context, stores and caches the request id, and sends the
 * request to the service. Progress and error notifications arrive through OnProgressChanged and
 * OnMessageRecieved. Each is acted on only when its RequestId equals the stored id, so
 * notifications for other requests are dropped. Navigation starts fully locked. Next is enabled
 * only after a run that completes without an error, and Cancel only after an error has been shown.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

    /// <summary>
    /// Представляет модель страницы "Идёт процесс выполнения состояния разворачиваемой сети"
    /// </summary>
    public class InitialNetworkDeploymentProcessingPageViewModel : WizardPageViewModel
    {
        #region Constructors

        /// <summary>
        /// Back, Next and Cancel all start disabled, so the user cannot leave while the deployment
        /// runs.
        /// </summary>
        public InitialNetworkDeploymentProcessingPageViewModel()
        {
            this.HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";
            this.PageTitle = Resources.CreationOfProtectedNetworkViPNet;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            this.ViewModelTemplate = "ShowProcessProgressTemplate";
            this.AllowBack = false;
            this.AllowNext = false;
            this.AllowCancel = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Контекст выполнения
        /// </summary>
        public InitialNetworkDeploymentContext Context
        {
            get
            {
                return (InitialNetworkDeploymentContext)this.PageContext;
            }
        }

        /// <summary>
        /// Текущий номер выполняемого задания
        /// </summary>
        public uint CurrentIndex
        {
            get
            {
                return this.currentIndex;
            }

            // CurrentIndex, ProgressDetails and Total notify on every set, even if the value is
            // unchanged, so the bound progress view refreshes after each matching progress event.
            set
            {
                this.currentIndex = value;
                this.Notify(() => this.CurrentIndex);
            }
        }

        /// <summary>
        /// Детали выполнения
        /// </summary>
        public string ProgressDetails
        {
            get
            {
                return this.progressDetails;
            }

            set
            {
                this.progressDetails = value;
                this.Notify(() => this.ProgressDetails);
            }
        }

        /// <summary>
        /// Количество выполняемых заданий
        /// </summary>
        public uint Total
        {
            get
            {
                return this.total;
            }

            set
            {
                this.total = value;
                this.Notify(() => this.Total);
            }
        }

        #endregion

        #region Methods

        protected override void OnMessageRecieved(object sender, MessageRecievedEventArgs e)
        {
            // Only error messages are handled; every other message type is ignored.
            if (e.MessageType == MessageType.Error)
            {
                Guid receivedId = e.RequestId;
                // requestId stays null until the request has been sent, so any message arriving
                // earlier is dropped. After that, only errors for this page's own request produce
                // a dialog.
                if (this.requestId.HasValue && receivedId == this.requestId.GetValueOrDefault())
                {
                    this.ShowErrorMessage(e.Message);
                }
            }
        }

        protected override void OnPageLoadedProtected()
        {
            // The id is stored and added to RequestIdentifierCache before the request is sent.
            // This way it is already known when progress and error events for the request come in.
            InitialNetworkDeploymentRequest request = this.GetNetworkDeploymentRequest();
            this.requestId = request.RequestId;
            RequestIdentifierCache.RequestIdentifiers.Add(this.requestId.Value);

            // Sends the request through the static service. The page learns of progress and
            // failure only through the event overrides, not from this call.
            ViewModel.service.DeployInitialNetwork(request);
        }

        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            Guid receivedId = args.RequestId;
            // Matches the event to this page's request in the same way as OnMessageRecieved.
            if (this.requestId.HasValue && receivedId == this.requestId.GetValueOrDefault())
            {
                // On WorkCompleted, the details show a fixed finished text instead of the service
                // message (see GetProgressDetails).
                this.ProgressDetails = this.GetProgressDetails(args);
                this.Total = args.TotalCount;
                this.CurrentIndex = args.CurrentIndex;

                // After a completed run with no earlier error, the main window's view model is
                // reinitialized and Next is enabled. If an error was shown, Next stays disabled
                // and the only way off the page is Cancel, which ShowErrorMessage enables.
                if (args.WorkState == WorkState.WorkCompleted && !this.HasError)
                {
                    // Takes the first open window whose DataContext is a MainView. If none is
                    // found, the reinitialization is skipped but Next is still enabled.
                    var mainWindow = System.Windows.Application.Current.Windows
                        .OfType<System.Windows.Window>().Where(win => win.DataContext is MainView)
                        .FirstOrDefault();
                    if (mainWindow != null)
                    {
                        MainView mainView = mainWindow.DataContext as MainView;
                        mainView.Initialize();
                    }

                    this.AllowNext = true;
                }
            }
        }

        /// <summary>
        /// Получить запрос на разворачивающуюся сеть
        /// </summary>
        /// <returns></returns>
        private InitialNetworkDeploymentRequest GetNetworkDeploymentRequest()
        {
            // Copies the counts, name masks, linkage and user-linking flag from the context. The
            // workstation Quantity is a per-coordinator count, which matches
            // NumberOfWorkstationsBehindCoordinator.
            InitialNetworkDeploymentRequest request = new InitialNetworkDeploymentRequest();
            request.LinkUsersOnLinkedNodes = this.Context.LinkUsersOnLinkedNodes;
            request.NumberOfCoordinators = this.Context.CoordinatorsDeploymentSettings.Quantity;
            request.NumberOfWorkstationsBehindCoordinator = this.Context.WorkstationsDeploymentSettings.Quantity;
            request.CoordinatorNameMask = this.Context.CoordinatorsDeploymentSettings.FormatOfNameText;
            request.WorkstationNameMask = this.Context.WorkstationsDeploymentSettings.FormatOfNameText;
            request.WorkstationsLinkage = this.Context.WorkstationsLinkage;
            request.RolesForCoordinators = new List<AppliedTaskElement>();
            request.RolesForWorkstations = new List<AppliedTaskElement>();

            // Only roles marked active are sent. Each becomes an AppliedTaskElement keyed by its
            // task code and carrying the permission level, special symbol and additional
            // properties. If no role is active, an empty list is sent.
            foreach (AppliedTaskRegistrationDeploymentSettings appliedTask in this.Context.CoordinatorTaskRegistrationDeploymentSettings.Where(task => task.IsActive))
            {
                request.RolesForCoordinators.Add(
                    new AppliedTaskElement(appliedTask.TaskCode)
                    { Value = appliedTask.PermissionLevel, SpecialSymbol = appliedTask.SpecialSymbol, AdditionalProperties = appliedTask.AdditionalProperties });
            }

            foreach (AppliedTaskRegistrationDeploymentSettings appliedTask in this.Context.WorkstationTaskRegistrationDeploymentSettings.Where(task => task.IsActive))
            {
                request.RolesForWorkstations.Add(
                    new AppliedTaskElement(appliedTask.TaskCode)
                    { Value = appliedTask.PermissionLevel, SpecialSymbol = appliedTask.SpecialSymbol, AdditionalProperties = appliedTask.AdditionalProperties });
            }

            request.IsGenerateDictionaries = this.Context.IsGenerateDictionaries;

            return request;
        }

        /// <summary>
        /// Получить детали выполнения
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private string GetProgressDetails(WorkProgressChangedEventArgs args)
        {
            // The completed state replaces the service message with a fixed finished text. In
            // every other state the event's own Message is shown unchanged.
            if (args.WorkState == WorkState.WorkCompleted)
            {
                return Resources.OperationFinished;
            }

            return args.Message;
        }

        /// <summary>
        /// Вывести сообщение об ошибке
        /// </summary>
        /// <param name="errorMessage">Текст сообщения об ошибке</param>
        private void ShowErrorMessage(string errorMessage)
        {
            // HasError is set before the dialog, so a later WorkCompleted event neither
            // reinitializes the main view nor enables Next.
            this.HasError = true;

            ValidationErrorMessageBoxViewModel errorMessageBoxViewModel = new ValidationErrorMessageBoxViewModel();
            errorMessageBoxViewModel.Caption = Resources.CreationNetworkViPNet;
            errorMessageBoxViewModel.ShowAdditionalInfo = true;
            errorMessageBoxViewModel.YesButtonText = Resources.BreakDeploymentProcess;
            errorMessageBoxViewModel.Message = Resources.ErrorOnNetworkDeployment;
            errorMessageBoxViewModel.Errors.Add(errorMessage);

            CustomMessageBox.Show(errorMessageBoxViewModel, 400);

            // Cancel is enabled only after the dialog call returns. Back and Next stay disabled,
            // so Cancel is the user's exit after a failure.
            this.AllowCancel = true;
        }

        #endregion

        #region Fields

        private uint currentIndex;

        private string progressDetails;

        /// <summary>
        /// Null until OnPageLoadedProtected sends the request; it is used to filter incoming
        /// events.
        /// </summary>
        private Guid? requestId;

        /// <summary>
        /// Total starts at 1 rather than 0, and the first matching progress event replaces it.
        /// </summary>
        private uint total = 1;

        #endregion
    }
}
