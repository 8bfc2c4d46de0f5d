/*
 * Shows the changes an import from another network would make, as a grouped and searchable list,
 * and lets the user discard that import. On first load the page sends a calculate-changes request
 * and locks navigation. A progress event for that operation unlocks the page and clears the cached
 * view, so the ImportChanges getter reloads the data from the service. An event reporting no
 * changes for the same request closes the dialog with a false result. The search box exposed as
 * StatusView stores its text in a field that the view's filter predicate reads, then refreshes the
 * view.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.Windows.Data;
using Unity;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction
{
    public class NetworkInteractionShowImportChangesPageViewModel : WizardPageViewModel
    {
        #region Fields
        
        /// <summary>
        /// Network whose import is shown; it is passed to every service call and to the next page.
        /// </summary>
        private readonly int networkNumber;
        /// <summary>
        /// Id of the calculate request sent by this page; OnEventsOccured ignores events whose
        /// RequestId differs.
        /// </summary>
        private Guid calculateChangesInImportRequestId;
        /// <summary>
        /// Set once the request is sent, so reloading the page (for example, coming Back from the
        /// next page) re-enables navigation instead of recalculating.
        /// </summary>
        private bool changesCalculated;
        /// <summary>
        /// Current search text copied from the filter box; null or whitespace lets every item
        /// through.
        /// </summary>
        private string filter;
        private bool isLoading;
        /// <summary>
        /// Cached view; null means the next read of ImportChanges rebuilds it from the service.
        /// </summary>
        private ICollectionView view;

        #endregion
        #region Constructors
         
        public NetworkInteractionShowImportChangesPageViewModel(int networkNumber, LoadType loadType = LoadType.User)
        {
            this.HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm";
            this.LoadType = loadType;
            this.networkNumber = networkNumber;
            this.NextPage = new NetworkInteractionLoadingPageViewModel(networkNumber, loadType);
            this.PageTitle = Properties.Resources.ChangingInImportInformation;
            this.PageIcon = Helpers.ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgLoadNetworkInteraction");
            this.Description = Properties.Resources.ChaningWhichAdministratorOfOtherNetworkViPNetMade;
            this.AllowBack = true;
            // Next stays disabled until the calculation completes or the page is reloaded after
            // it.
            this.AllowNext = false;
            this.ViewModelTemplate = "NetworkInteractionShowChangesTemplate";
            this.DialogTitle = string.Format(Properties.Resources.NetworkInteractionOfNetwork, loadType == LoadType.User ? Properties.Resources.Loading : Properties.Resources.Processing, networkNumber);
            InitCommands();
        }
       
        #endregion
        #region Properties
        
        public Commands.DelegateCommand CancelImportCommand { get; private set; }
        
        /// <summary>
        /// Returns null while loading, so bindings do not query the service before the calculation
        /// finishes; after that it builds the view once and reuses it.
        /// </summary>
        public ICollectionView ImportChanges
        {
            get
            {
                if (this.view == null && !this.IsLoading)
                {
                    this.view = CollectionViewSource.GetDefaultView(ViewModel.service.GetChangesInImport(this.networkNumber, this.LoadType));

                    // DeferRefresh applies the grouping, sorting and filter setup in a single
                    // refresh when the block ends, instead of one refresh per addition.
                    using (this.view.DeferRefresh())
                    {
                        this.view.GroupDescriptions.Add(new PropertyGroupDescription("Category"));
                        this.view.SortDescriptions.Add(new SortDescription("Category", ListSortDirection.Ascending));
                        // Within each category, items are ordered by Item1 and then Item2 of the
                        // first message, and then by the same pair of the second message.
                        this.view.SortDescriptions.Add(new SortDescription("Messages[0].Item1", ListSortDirection.Ascending));
                        this.view.SortDescriptions.Add(new SortDescription("Messages[0].Item2", ListSortDirection.Ascending));
                        this.view.SortDescriptions.Add(new SortDescription("Messages[1].Item1", ListSortDirection.Ascending));
                        this.view.SortDescriptions.Add(new SortDescription("Messages[1].Item2", ListSortDirection.Ascending));

                        // The predicate reads this.filter on every evaluation, so updating the
                        // field and calling Refresh re-filters without replacing the predicate.
                        this.view.Filter = o =>
                            {
                                ImportOperationDto item = (ImportOperationDto)o;

                                if (!string.IsNullOrWhiteSpace(this.filter))
                                {
                                    // An item is kept if either message contains the text,
                                    // ignoring case; for example, the filter "node" keeps an item
                                    // whose SecondMessage is "Node 12 added".
                                    return MeetsFilterCriteria(item.FirstMessage) || MeetsFilterCriteria(item.SecondMessage);
                                }
                                else
                                {
                                    return true;
                                }
                            };
                    }
                }

                return this.view;
            }
        }
        
        public bool IsLoading
        {
            get
            {
                return this.isLoading;
            }
            private set
            {
                this.isLoading = value;
                this.Notify("IsLoading");
            }
        }

        public LoadType LoadType { get; private set; }

        public IViewModel StatusView { get; set; }
        
        #endregion

        #region Methods
        
        /// <summary>
        /// Only a no-changes information message tied to this page's own calculate request closes
        /// the dialog, with result false; every other event is ignored.
        /// </summary>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (args.RequestId == this.calculateChangesInImportRequestId)
            {
                if (args.EventsData.OfType<InformationData>().Any(x => x.MessageType == MessageType.ImportNoChanges))
                {
                   this.dialogService.SetDialogResultForWindow(this.DialogId, false);
                }
            }
        }

        /// <summary>
        /// First load: shows loading, locks Back, Next and Cancel, and sends the request, adding
        /// the context's NetworkDto when the context is a NetworkInteractionWizardContextBase.
        /// Later loads only unlock the buttons and reuse the cached list.
        /// </summary>
        protected override void OnPageLoadedProtected()
        {
            if (!this.changesCalculated)
            {
                this.IsLoading = true;
                this.AllowNext = false;
                this.AllowBack = false;
                this.AllowCancel = false;
                
                var request = new CalculateChangesInImportRequest(this.networkNumber);
                // The id is stored before the service call so that events for this request can be
                // matched as soon as they arrive.
                this.calculateChangesInImportRequestId = request.RequestId;
                var context = this.PageContext as NetworkInteractionWizardContextBase;
                if (context != null)
                {
                    request.NetworkDto = context.NetworkDto;
                }
                ViewModel.service.CalculateChangesInImport(request);
                this.changesCalculated = true;
            }
            else
            {
                this.AllowNext = true;
                this.AllowBack = true;
                this.AllowCancel = true;
            }
        }

        /// <summary>
        /// Only completion of the CalculateChangesInImport operation matters; other states and
        /// operation types leave the page locked.
        /// </summary>
        protected override void OnProgressChanged(object sender, WorkProgressChangedEventArgs args)
        {
            if (args.OperationType != LongRunningOperationType.CalculateChangesInImport)
                return;

            if (args.WorkState == WorkState.WorkCompleted)
            {
                // Clearing the view before IsLoading turns false and the notification is raised
                // makes the getter rebuild from the freshly calculated data.
                this.view = null;
                this.IsLoading = false;
                this.Notify(() => this.ImportChanges);
                this.AllowNext = true;
                this.AllowBack = true;
                this.AllowCancel = true;
            }
        }
        
        /// <summary>
        /// Called once from the constructor; creates the search box and the cancel command.
        /// </summary>
        private void InitCommands()
        {
            var filterViewModel = new FilterViewModel(new ColumnModelCollection()) {
                ViewModelTemplate = "CommonSearchBoxTemplate", OverflowText = Properties.Resources.Search
            };

            filterViewModel.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == "Filter")
                    {
                        this.filter = ((FilterViewModel)sender).Filter;
                        // Reading ImportChanges may build the view here; it returns null while
                        // loading, in which case nothing is refreshed.
                        var changes = this.ImportChanges;
                        if (changes != null)
                        {
                            changes.Refresh();
                        }
                    }
                };

            this.StatusView = filterViewModel;
            
            this.CancelImportCommand = new Commands.DelegateCommand();
            // Any answer other than a confirmed discard returns without changes. Otherwise the
            // network is looked up by number and its import by the network's Id, the import is
            // rejected, and the dialog closes with false whether or not a network was found.
            this.CancelImportCommand.ExecuteDelegate = param =>
                {
                    var result = CustomMessageBox.Show(new MessageBoxViewModel()
                    {
                        YesButtonText = Properties.Resources.DiscardChanges,
                        Caption = Properties.Resources.processingNetworkInformation,
                        ShowAdditionalInfo = false,
                        Message = Properties.Resources.ImportInformationWillBeDiscarded,
                        NoButtonText = Properties.Resources.cancel
                    }, 400d);

                    if (result != true)
                    {
                        return;
                    }

                    var queryObject = new QueryObject(DomainModel.Network);
                    queryObject.Filters["Number"] = networkNumber;
                    queryObject.TakeFirst();
                    var networkDto = ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<NetworkDto>().FirstOrDefault();
                    if (networkDto != null)
                    {
                        var importQueryObject = new QueryObject(DomainModel.Import);
                        importQueryObject.Filters["Id"] = networkDto.Id;
                        importQueryObject.TakeFirst();
                        var importDto = ViewModel.service.GetEntityObjectsByQuery(importQueryObject).OfType<ImportDto>().FirstOrDefault();
                        ViewModel.service.RejectIncomingImport(importDto);
                    }
                    dialogService.SetDialogResultForWindow(this.DialogId, false);
                };    
        }

        /// <summary>
        /// An empty or whitespace message never matches; otherwise this is a case-insensitive
        /// ordinal substring search for the current filter.
        /// </summary>
        private bool MeetsFilterCriteria(string message)
        {
            return !string.IsNullOrWhiteSpace(message) && message.IndexOf(this.filter, StringComparison.OrdinalIgnoreCase) != -1;
        }

        #endregion
    }
}
