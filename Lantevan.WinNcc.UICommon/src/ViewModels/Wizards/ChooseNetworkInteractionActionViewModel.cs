/*
 * Drives the first page of the inter-network interaction wizard, where two action children let the
 * user either start an export as initiator or load received interaction files, and the current
 * choice sets NextPage and PageContext. The constructor runs three steps in a fixed order:
 * InitActions adds the children, InitContexts queries the service for the own network, its
 * coordinator node and candidate networks, and InitPages builds both follow-up pages from that
 * context. A positive networkNumber pre-fills the network name and number and is passed on to the
 * file-choice page.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.Interfaces;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards
{
    public class ChooseNetworkInteractionActionViewModel : WizardPageViewModel
    {
        #region fields

        /// <summary>
        /// Both follow-up pages and the export context are built once in the constructor and
        /// reused, so switching actions back and forth keeps what was entered on the export path.
        /// </summary>
        private IWizardPageViewModel chooseFilesPage;
        private NetworkInteractionWizardContextForExport newTrustedNetworkContext;
        private NetworkInteractionCreateNewTrustedNetworkForExportPageViewModel newTrustedNetworkPage;
        #endregion

        #region ctor

        public ChooseNetworkInteractionActionViewModel(int networkNumber = 0)
        {
            HelpTopicIdentifier = "Establishing_Partner_Network_Connection.htm";
            ViewModelTemplate = "ChooseNetworkInteractionActionTemplate";
            Description = Resources.ThisMasterWillHelpOrganizeProtectedNetworkInteractionBetweenYourAndOtherNetworkViPNet;
            PageTitle = Resources.settingInternetworkInteraction;

            // InitPages reads newTrustedNetworkContext (IsEmptyList, Number), so InitContexts must
            // run before it.
            InitActions();
            InitContexts(networkNumber);
            InitPages(networkNumber);
        }

        #endregion

        #region Properties

        /// <summary>
        /// First throws if no action child is selected.
        /// </summary>
        private NetworkInteractionActionType SelectedInteractionActionType
        {
            get
            {
                return
                    this.Children.OfType<WizardActionViewModel<NetworkInteractionActionType>>().First(
                        item =>
                        item.IsSelected).ActionType;
            }
        }

        #endregion

        #region Overrides of ViewModel

        /// <summary>
        /// Any IsSelected change re-reads the current selection instead of using the sender, so the
        /// result depends only on which action is selected at that moment.
        /// </summary>
        protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            //если выбирается новое действие, менем страницу для перехода
            if (propertyChangedEventArgs.PropertyName == "IsSelected")
            {
                switch (this.SelectedInteractionActionType)
                {
                    case NetworkInteractionActionType.CreateInitialExport:
                        this.NextPage = this.newTrustedNetworkPage;
                        this.PageContext = this.newTrustedNetworkContext;
                        break;
                    case NetworkInteractionActionType.LoadNetworkInteractionInformation:
                        this.NextPage = this.chooseFilesPage;
                        // Unlike the export context, a new import context is created each time the
                        // load action is chosen.
                        this.PageContext = new NetworkInteractionLoadImportWizardContext();
                        break;
                }
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// For example, networkNumber 5 gives a Name formatted with 5 and Number 5; with 0 or less,
        /// neither is set here. NccId.Value throws if the own network has no NccId.
        /// </summary>
        private NetworkInteractionWizardContextForExport CreateTrustedNetworkContext(int networkNumber)
        {
            var network = ViewModel.service.GetOwnNetwork();
            var trustedNetworkContext = new NetworkInteractionWizardContextForExport(network.NccId.Value, network.Number);
            var nccNode = GetNccNode(network);
            trustedNetworkContext.CurrentNetworkNodesCollection.Add(nccNode);

            trustedNetworkContext.ListOfNetworks = GetNetworks(network);
            trustedNetworkContext.IsEmptyList = trustedNetworkContext.ListOfNetworks.Count == 0;

            if (networkNumber > 0)
            {
                trustedNetworkContext.Name = string.Format(Resources.NetworkWithNumberDescription, networkNumber);
                trustedNetworkContext.Number = networkNumber;
            }

            return trustedNetworkContext;
        }

        /// <summary>
        /// Filters NetworkNode entities by an Id equal to the own network's NccId and takes the
        /// first match; First throws when the query returns none.
        /// </summary>
        private NetworkNodeDto GetNccNode(NetworkDto ownNetwork)
        {
            var queryObject = new QueryObject(DomainModel.NetworkNode);
            queryObject.Filters["Id"] = ownNetwork.NccId;
            var node = ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<NetworkNodeDto>().First();

            return node;
        }

        /// <summary>
        /// For a top-level network (no ParentId), the candidates are its child networks; otherwise
        /// the only candidate is its parent. Either way, networks with OwnGateCoordinator set are
        /// dropped and the rest are ordered by Number.
        /// </summary>
        private List<NetworkDto> GetNetworks(NetworkDto ownNetwork)
        {
            //запрашиваем все сети, если имеем дело со сетью первого уровня
            if (!ownNetwork.ParentId.HasValue)
            {
                // No filter is put on this query, so all networks are fetched and then narrowed to
                // children in memory.
                var queryObject = new QueryObject(DomainModel.Network);
                var result =
                    ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<NetworkDto>().Where(
                        x => x.ParentId == ownNetwork.Id && x.ParentId != null).ToList();
                return result.Where(x => !x.OwnGateCoordinator.HasValue).OrderBy(x => x.Number).ToList();
            }

                //хотя бы один родитель был
            else
            {
                var queryObject = new QueryObject(DomainModel.Network);
                queryObject.Filters.AddProperty("Id", ownNetwork.ParentId);
                var temp = ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<NetworkDto>().ToList();
                var result =
                    temp.Where(x => !x.OwnGateCoordinator.HasValue).OrderBy(x => x.Number).ToList();
                return result;
            }
        }

        /// <summary>
        /// The initiator action starts selected, matching the initial NextPage and PageContext set
        /// in InitPages and InitContexts.
        /// </summary>
        private void InitActions()
        {
            WizardActionViewModel<NetworkInteractionActionType> item = new WizardActionViewModel<NetworkInteractionActionType>()
            {
                IsSelected = true,
                Name = Resources.IAmInitiatorOfNetworkInteraction,
                Description = Resources.YouAreInitiatorNetworkInteractionWithAnotherNetworkViPNet,
                Icon = ResourceHelper.GetResource<ImageSource>("imgCreateNetworkInteraction"),
                ActionType = NetworkInteractionActionType.CreateInitialExport
            };
            AddChildView(item);

            item = new WizardActionViewModel<NetworkInteractionActionType>()
            {
                IsSelected = false,
                Name = Resources.ITakesFileWithInternetworkInformation,
                Description = Resources.YouTakeFileWithInternetworkInformationFromAdministratorOfOtherNetworkViPNet,
                Icon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction"),
                ActionType = NetworkInteractionActionType.LoadNetworkInteractionInformation
            };
            AddChildView(item);
        }

        private void InitContexts(int networkNumber = 0)
        {
            this.newTrustedNetworkContext = CreateTrustedNetworkContext(networkNumber);
            this.PageContext = newTrustedNetworkContext;
        }

        private void InitPages(int networkNumber = 0)
        {
            // The export page is told a further page is needed only when no network number was
            // given; for example, 0 gives true and 7 gives false.
            var nextPageIsNeeded = networkNumber <= 0;
            // The description asks only for a number when there are no candidate networks, and
            // offers to enter or pick one otherwise.
            this.newTrustedNetworkPage = new NetworkInteractionCreateNewTrustedNetworkForExportPageViewModel(nextPageIsNeeded)
            {
                Description = newTrustedNetworkContext.IsEmptyList?
                Resources.InputNumberOfNetworkViPNetWithWhichYouWantEstablishNetworkInteraction:
                Resources.InputNumberOfNetworkOrSelectNumberTrustedNetwork
            };

            // When the context carries a number, such as one assigned from a positive
            // networkNumber, its text pre-fills the page's number field.
            if (newTrustedNetworkContext.Number != null)
            {
                this.newTrustedNetworkPage.NetworkNumberText = this.newTrustedNetworkContext.Number.ToString();
            }

            this.chooseFilesPage = new NetworkInteractionChooseFilesPageViewModel(networkNumber) { AllowBack = true };
            this.NextPage = this.newTrustedNetworkPage;
        }
        #endregion
    }
}
