/*
 * Drives a progress dialog for one long-running operation identified by a request id. Create picks
 * a subclass by operation type, and the constructor seeds counts, header, remaining-items text and
 * the start log entry from the first progress event. Afterwards OnProgressChanged and
 * OnMessageRecieved drop events of other request ids, copy counts and state through
 * InitializeProperties, update the displayed texts by state and append entries to the owned log.
 * Subclasses supply title, format templates and noun declensions, and the base constructor already
 * calls these overrides, so they must not rely on state set in a derived constructor.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels.ProgressViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления с прогрессом выполнения длительных операций.
    /// </summary>
    public abstract class OperationProgressViewModel : ViewModel, IOperationLogSourceViewModel
    {
        #region Fields

        /// <summary>
        /// Position from the latest progress event; Total minus this is the remaining count in
        /// ProgressDetails, so it must not exceed Total or the unsigned subtraction wraps around.
        /// </summary>
        private uint currentIndex;
        private string currentItem;
        private string informationHeader;
        private bool isReportButtonVisible;
        /// <summary>
        /// Null until a percentage is reported; TitleWithPercent adds a percentage only when this
        /// has a value.
        /// </summary>
        private uint? percentageOperation;
        private string progressDetails;
        private uint total;
        private WorkState workState;
        /// <summary>
        /// Owned log of start, completion and forwarded message entries, exposed read-only through
        /// OperationLogViewModel; its CanViewEvents and CanSaveEvents flags are recomputed on each
        /// progress event.
        /// </summary>
        private readonly OperationProgressLogViewModel operationLogViewModel =
            new OperationProgressLogViewModel();
        #endregion

        #region Constructors

        /// <summary>
        /// Инициализация экземпляра класса <see cref="OperationProgressViewModel"/>.
        /// </summary>
        /// <param name="args"> Аргументы события прогресса работы. </param>
        protected OperationProgressViewModel(WorkProgressChangedEventArgs args)
        {
            // Must run first: the header and remaining-items texts below read Total and
            // CurrentIndex, which this call copies from args.
            InitializeProperties(args);

            // The header gets the full Total as {0} and the noun declined for that full number as
            // {1}.
            InformationHeader = String.Format(InformationHeaderTemplate, Total,
                GetCorrectDeclensionItemTitleForInformationHeader(Total));
            // The remaining count is Total minus CurrentIndex, but the noun is declined only for
            // its last two digits: with Total 120 and CurrentIndex 8 the text gets 112 and the
            // word form for 12.
            ProgressDetails = String.Format(ProgressDetailTemplate, (Total - CurrentIndex),
                GetCorrectDeclensionOfItemTitleForOperationDetail(GetTwoLastDigitsOfNumber(Total - CurrentIndex)));
            CurrentItem = InitialValueOfCurrentItem;
            IsReportButtonVisible = true;

            // Incoming progress and message events are matched against this id; events for other
            // requests are dropped.
            RequestId = args.RequestId;
             
            // The starting event goes straight into the log; for InProgress the builder returns
            // null, so nothing is added.
            var startEvent = GetLogMessageForOperationEvent(args);
            if (startEvent != null)
                operationLogViewModel.Events.Add(startEvent);
            operationLogViewModel.RequestId = args.RequestId;

            // Captured once at construction; later changes of the active window are not reflected
            // here.
            ActiveWindow = DialogService.GetActiveWindow();
        }

        #endregion

        
        #region Properties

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


        public string CurrentItem
        {
            get
            {
                return currentItem;
            }
            set
            {
                currentItem = value;
                Notify("CurrentItem");
            }
        }


        public string InformationHeader
        {
            get
            {
                return informationHeader;
            }
            set
            {
                informationHeader = value;
                Notify("InformationHeader");
            }
        }


        /// <summary>
        /// Enabled in every state except completed and aborted, the exact complement of
        /// IsCloseButtonEnabled; the WorkState setter raises its change notification.
        /// </summary>
        public bool IsCancelButtonEnabled
        {
            get { return WorkState != WorkState.WorkCompleted && WorkState != WorkState.WorkAborted; }
        }


        /// <summary>
        /// Plain auto-property without change notification; it also picks which rule
        /// InitializeProperties uses for CanSaveEvents.
        /// </summary>
        public bool IsCancelButtonVisible { get; set; }


        /// <summary>
        /// Its change notification comes from InitializeProperties, not from the WorkState setter,
        /// so assigning WorkState directly leaves bindings to it unrefreshed.
        /// </summary>
        public bool IsCloseButtonEnabled
        {
            get { return (WorkState == WorkState.WorkCompleted) || (WorkState == WorkState.WorkAborted); }
        }


        /// <summary>
        /// Overriding this changes CanViewEvents of the log and, when the cancel button is hidden,
        /// CanSaveEvents too.
        /// </summary>
        public virtual bool IsReportButtonEnabled
        {
            get { return WorkState == WorkState.WorkCompleted; }
        }


        public uint? PercentageOperation
        {
            get
            {
                return percentageOperation;
            }
            set
            {
                percentageOperation = value;
                Notify("PercentageOperation");
            }
        }


        public string ProgressDetails
        {
            get
            {
                return progressDetails;
            }
            set
            {
                progressDetails = value;
                Notify("ProgressDetails");
            }
        }


        public string TitleWithPercent
        {
            get
            {
                // A percentage is appended only while progress is being reported: title "Apply"
                // with 40 gives "Apply (40%)"; otherwise the plain title is returned.
                return ((WorkState == WorkState.ProgressChanged) && PercentageOperation.HasValue)
                    ? String.Format("{0} ({1}%)", WindowTitle, PercentageOperation.Value)
                    : WindowTitle;
            }
        }


        public uint Total
        {
            get
            {
                return total;
            }
            set
            {
                total = value;
                Notify("Total");
            }
        }


        public WorkState WorkState
        {
            get
            {
                return workState;
            }
            set
            {
                workState = value;
                Notify("WorkState");
                Notify(() => IsCancelButtonEnabled);
                Notify(() => TitleWithPercent);
            }
        }


        public abstract string WindowTitle { get; }

        protected abstract string CurrentItemTemplate { get; }


        /// <summary>
        /// Formatted with {0} the total count and {1} the declined item noun.
        /// </summary>
        protected abstract string InformationHeaderTemplate { get; }


        protected abstract string InitialValueOfCurrentItem { get; }


        /// <summary>
        /// Formatted with {0} the successful count, {1} the total and {2} the declined noun; used
        /// for both the final ProgressDetails and the completion log entry.
        /// </summary>
        protected abstract string TemplateOfMessageAboutErrorCount { get; }


        protected abstract string TemplateOfMessageAboutFinishedWork { get; }


        public IOperationLogViewModel OperationLogViewModel
        {
            get
            {
                return operationLogViewModel;
            }
        }

        public string OperationTitle
        {
            get { return WindowTitle; }
        }

        public Guid RequestId { get; private set; }

        public bool IsReportButtonVisible
        {
            get { return isReportButtonVisible; }
            protected set
            {
                isReportButtonVisible = value;
                Notify("IsReportButtonVisible");
            }
        }

        protected Window ActiveWindow { get; private set; }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        private IDialogService DialogService
        {
            get { return ModelsFactory.Container.Resolve<IDialogService>(); }
        }

        /// <summary>
        /// Formatted with {0} the remaining count and {1} the declined detail noun.
        /// </summary>
        protected virtual string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainsToProcess;
            }
        }

        #endregion


        /// <summary>
        /// Создать экзмепляр класса <see cref="OperationProgressViewModel"/> в зависимости от типа операции
        /// </summary>
        /// <param name="args">Аргументы, содержащие информацию об операции</param>
        /// <returns>Экземпляр класса <see cref="OperationProgressViewModel"/>.</returns>
        public static OperationProgressViewModel Create(WorkProgressChangedEventArgs args)
        {
            // A null argument and an unset operation type are rejected before dispatch; each
            // remaining type maps to exactly one subclass below.
            if (args == null) 
                throw new ArgumentNullException("args");

            if (args.OperationType == LongRunningOperationType.None)
                throw new ArgumentException(Resources.OperationTypeIsNotSet, "args");

            if (args.OperationType == LongRunningOperationType.DictionariesCreation)
                return new DictionariesCreationOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.EnvelopesCreation)
                return new EvelopeShippingOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ImportProcessing)
                return new ImportProcessOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ImportCreation)
                return new ImportCreationOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ExportCreation)
                return new ExportCreationOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.SaveOnDisk)
                return new ExportSavingOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.SendViaMftp)
                return new ExportSendingViaMftpOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.SaveSoftwareUpdate)
                return new UploadAppProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.LinkByTemplate)
                return new CreateLinksByTemplateOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.RemoveTrustedNetwork)
                return new RemoveTrustedNetworkOperationProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.CreateAndSendExport)
                return new ExportCreationAndSendingProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ApplyTemplateToCoordinators)
                return new ApplyingTemplateToCoordinatorsProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ApplyTemplateToWorkstations)
                return new ApplyingTemplateToWorkstationsProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ApplyTemplateToEndpoint)
                return new ApplyingTemplateToEndpointsProgressViewModel(args);
            
            if (args.OperationType == LongRunningOperationType.ApplyTemplateToNetworkObjects)
                return new ApplyingTemplateToNetworkObjectsProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ApplyTemplates)
                return new ApplyingTemplatesProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.CreateLinks)
                return new CreatingLinksProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.DeleteLinks)
                return new DeletingLinksProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.RegisterNodeInNetworkGroup)
                return new RegisterNodeInGroupProgressViewModel(args);
            
            if (args.OperationType == LongRunningOperationType.RegisterNetworkGroupInNode)
                return new RegisterNetworkGroupInNodeProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.NetworkGroupRemoving)
                return new DeleteNetworkGroupViewModel(args);
            
            if (args.OperationType == LongRunningOperationType.DeletingNodeFromGroup)
                return new DeleteNodeFromGroupViewModel(args);
            
            if (args.OperationType == LongRunningOperationType.DeletingGroupFromNode)
                return new DeletingGroupFromNodeViewModel(args);

            if (args.OperationType == LongRunningOperationType.CreateLinksBetweenNetworkGroups)
                return new CreatingLinksBetweenGroupsProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.DeleteLinksBetweenNetworkGroups)
                return new DeleteLinksBetweenGroupsProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.CreateLinkBetweenNetworkGroupAndNode)
                return new CreateLinksBetweenGroupsAndNodesProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.CreateLinkBetweenNetworkGroupAndNodeAtNodeSide)
                return new CreateLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.DeleteLinkBetweenNetworkGroupAndNode)
                return new DeleteLinksBetweenGroupsAndNodesProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.DeleteLinkBetweenNetworkGroupAndNodeAtNodeSide)
                return new DeleteLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel(args);

            if (args.OperationType == LongRunningOperationType.ResetDictionaries)
                return new ResetDictionariesOperationProgressViewModel(args);

            // Operation types without a mapping yield null rather than an exception, so callers
            // must check the result.
            return null;
        }

        /// <summary>
        /// Public, unlike the other declension helpers; it is the default noun of
        /// GetCorrectDeclensionOfItemTitleForOperationDetail.
        /// </summary>
        public static string GetCorrectDeclensionOfWordNodeForOperationDetail(uint nodesCount)
        {
            return LocalizationManager.Current.GetPlural((int)nodesCount, Resources.NodePlural2);
        }

        protected static string GetCorrectDeclensionOfWordFileForOperationDetail(uint filesCount)
        {
            return LocalizationManager.Current.GetPlural((int)filesCount, Resources.FilePlural);
        }

        protected static string GetCorrectDeclensionOfWordFileForOperationHeader(uint filesCount)
        {
            return LocalizationManager.Current.GetPlural((int)filesCount, Resources.FilePlural);
        }

        protected static string GetCorrectDeclensionOfWordNetworkForOperationDetail(uint networksCount)
        {
            return LocalizationManager.Current.GetPlural((int)networksCount, Resources.NetworkPlural2);
        }

        protected static string GetCorrectDeclensionOfWordNetworkForOperationHeader(uint networksCount)
        {
            return LocalizationManager.Current.GetPlural((int)networksCount, Resources.NetworkPlural);
        }


        /// <summary>
        /// Same as number % 10 by integer division: 57 - (57 / 10) * 10 = 57 - 50 = 7.
        /// </summary>
        protected static uint GetLastDigitOfNumber(uint number)
        {
            return number - (number / 10) * 10;
        }


        /// <summary>
        /// Same as number % 100: 1234 - 12 * 100 = 34; callers pass this to the plural lookup, so
        /// large counts decline like their last two digits.
        /// </summary>
        protected static uint GetTwoLastDigitsOfNumber(uint number)
        {
            return number - (number/100)*100;
        }


        /// <summary>
        /// Noun for the header; it receives the full Total, not its last two digits.
        /// </summary>
        protected abstract string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount); 


        /// <summary>
        /// Defaults to the node noun; subclasses counting other items override it.
        /// </summary>
        protected virtual string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordNodeForOperationDetail(itemsCount);
        }


        /// <summary>
        /// Defaults to the detail noun, so overriding the detail noun also changes the error line
        /// unless this is overridden as well.
        /// </summary>
        protected virtual string GetCorrectDeclensionOfItemTitleForOperationError(uint itemsCount)
        {
            return GetCorrectDeclensionOfItemTitleForOperationDetail(itemsCount);
        }


        protected virtual OperationProgressLogMessage GetLogMessageForOperationEvent(
            WorkProgressChangedEventArgs args)
        {
            // Each branch maps a work state to a log entry; every state not listed, WorkAborted
            // among them, falls to the default branch and yields an error entry.
            switch (args.WorkState)
            {
                case WorkState.WorkStarted:
                    var startMessage =
                        String.Format(Resources.StartingOperation, WindowTitle);

                    return new OperationProgressLogMessage(startMessage, MessageType.Information);

                case WorkState.ProgressChanged:
                    // Assigns null when the event carries no percentage, so unlike
                    // InitializeProperties, which keeps the old value, this clears it and
                    // TitleWithPercent falls back to the bare title.
                    PercentageOperation = args.Percentage.HasValue ? args.Percentage : null;

                    // Needed because the PercentageOperation setter does not notify
                    // TitleWithPercent.
                    Notify(() => TitleWithPercent);
                    return null;

                case WorkState.WorkCompleted:
                    // Unsigned subtraction, so ErrorsCount must not exceed Total; Total 10 with 3
                    // errors gives 7 of 10 in the message.
                    var count = Total - args.ErrorsCount;
                    var message = (args.ErrorsCount == 0)
                        ? TemplateOfMessageAboutFinishedWork
                        : String.Format(TemplateOfMessageAboutErrorCount, count, Total,
                            GetCorrectDeclensionOfItemTitleForOperationError(GetTwoLastDigitsOfNumber(Total)));

                    // Both the success text and the error-count text are wrapped in the same
                    // finished-operation template.
                    var completedMessage = String.Format(Resources.OperationIsFinished, message);
                    return new OperationProgressLogMessage(completedMessage, MessageType.Information);

                default:
                    return new OperationProgressLogMessage(Resources.UnknownEvent, MessageType.Error);
            }
        }

        protected virtual OperationProgressLogMessage GetLogMessageForOperationEvent(
            MessageRecievedEventArgs args)
        {
            return new OperationProgressLogMessage(args.Message, args.MessageType);
        }

        protected override void OnMessageRecieved(object sender, MessageRecievedEventArgs e)
        {
            // Base handling runs for every message; only messages of this request reach the log.
            base.OnMessageRecieved(sender, e);

            if (e.RequestId == RequestId)
            {
                var @event = GetLogMessageForOperationEvent(e);
                if(@event != null)
                    operationLogViewModel.Events.Add(@event);
            }
        }

        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            // Events of other requests are ignored entirely, including their counts and state.
            if (args.RequestId != RequestId)
                return;

            // Counts, state, button flags and log permissions are updated before the
            // state-specific texts, which read Total and CurrentIndex.
            InitializeProperties(args);

            // Only ProgressChanged, WorkAborted and WorkCompleted have a display step; an aborted
            // operation sets a true dialog result for this dialog's id without changing any texts.
            if (args.WorkState == WorkState.ProgressChanged)
                SetProgressChangedProperties(args);
            else if (args.WorkState == WorkState.WorkAborted)
                DialogService.SetDialogResultForWindow(DialogId, true);
            else if (args.WorkState == WorkState.WorkCompleted)
                SetProgressCompletedProperties(args);

            // The log entry is added after the display update, so for an error-free completed run
            // the dialog result is already set when the entry is appended.
            var @event = GetLogMessageForOperationEvent(args);
            if(@event != null)
                operationLogViewModel.Events.Add(@event);
        }


        protected virtual void SetProgressChangedProperties(WorkProgressChangedEventArgs args)
        {
            // Blank or whitespace messages clear CurrentItem instead of being passed through the
            // template.
            var message = String.IsNullOrWhiteSpace(args.Message)
                ? String.Empty : String.Format(CurrentItemTemplate, args.Message);
            
            CurrentItem = message;

            // Same remaining-items computation as the constructor, reading the CurrentIndex just
            // copied by InitializeProperties.
            ProgressDetails = String.Format(ProgressDetailTemplate, (Total - CurrentIndex),
                GetCorrectDeclensionOfItemTitleForOperationDetail(GetTwoLastDigitsOfNumber(Total - CurrentIndex)));
        }


        protected virtual void SetProgressCompletedProperties(WorkProgressChangedEventArgs args)
        {
            // Successful count, e.g. Total 10 with 3 errors gives 7; the noun is declined for the
            // last two digits of Total.
            uint count = Total - args.ErrorsCount;

            if (args.ErrorsCount == 0)
            {
                CurrentItem = Resources.OperationSucceeded;
                ProgressDetails = TemplateOfMessageAboutFinishedWork;
                // Only an error-free run sets the dialog result here; with errors no result is set
                // and the summary stays shown.
                DialogService.SetDialogResultForWindow(DialogId, true);
            }
            else
            {
                CurrentItem = Resources.OperationFinished;
                ProgressDetails = String.Format(TemplateOfMessageAboutErrorCount, count, Total,
                    GetCorrectDeclensionOfItemTitleForOperationError(GetTwoLastDigitsOfNumber(Total)));
            }
        }


        /// <summary>
        /// Copies counts and state from each event and recomputes the log permissions; it also runs
        /// from the constructor, before any derived constructor body.
        /// </summary>
        private void InitializeProperties(WorkProgressChangedEventArgs args)
        {
            Total = args.TotalCount;
            CurrentIndex = args.CurrentIndex;
            WorkState = args.WorkState;

            Notify(() => IsCloseButtonEnabled);
            Notify(() => IsReportButtonEnabled);

            operationLogViewModel.CanViewEvents = IsReportButtonEnabled;
            // With the base IsReportButtonEnabled both branches equal WorkState == WorkCompleted;
            // they differ only when a subclass overrides IsReportButtonEnabled.
            operationLogViewModel.CanSaveEvents = IsCancelButtonVisible
                ? WorkState == WorkState.WorkCompleted
                : IsReportButtonEnabled;

            // A missing percentage leaves the previous value in place.
            if (args.Percentage != null)
                PercentageOperation = (uint) args.Percentage;
        }
    }
}
