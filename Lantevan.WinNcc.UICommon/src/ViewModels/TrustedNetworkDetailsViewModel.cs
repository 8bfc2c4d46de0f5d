/*
 * Builds the tabbed editor for a partner network: a general-properties tab, a tab of exported
 * network nodes, a tab of linked users and, for dependent networks only, a license-distribution
 * tab. The constructor adds the properties child first, because later setup reads it to decide
 * whether the node and user tabs become read-only. Saving, change detection and validation combine
 * the license tab, which is kept in its own field, with the base class's handling of the children.
 * Association events that touch this network clear the checked items in both collections and
 * reload them.
 */
#region

using System;
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.License;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Модель представления для редактирования свойств сетей
    /// </summary>
    [ObjectOperationModel("",
        ObjectType = typeof(NetworkDto),
        OperationType = OperationType.Edit,
        ImageName = "imgApplication_title")]
    public class TrustedNetworkDetailsViewModel : TabbedViewModel
    {
        #region Fields

        /// <summary>
        ///     Ссылка на собственую сеть
        /// </summary>
        private readonly NetworkDto ownNetwork;

        /// <summary>
        /// Коллекция экспортированных узлов для сеть
        /// </summary>
        private CollectionViewModel<NetworkNodeDto> exportedNodes;

        /// <summary>
        /// Ограничения лицензионной функциональности
        /// </summary>
        private DistributeLicenseConstraintsForDependentNetworkViewModel licenseConstraints;

        /// <summary>
        /// Коллекция пользователей, связанных для сети
        /// </summary>
        private CollectionViewModel<UserDto> linkedUsers;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="context"> Контекст модели </param>
        public TrustedNetworkDetailsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            var tn = new TrustedNetworkViewModel(context)
                       {
                           HelpTopicIdentifier = "Changing_Gateway_Coordinator.htm", 
                           Name = Resources.GeneralProperties, 
                           Description = Resources.NetworkMainProperties, 
                           GroupName = Resources.Properties, 
                           ViewModelTemplate = "TrustedNetworkTemplate", 
                           IsSelected = true
                       };
            // The properties child must be added before the Init calls below, since
            // IsDependendAndUntrusted scans Children for it; if it were added later, the node and
            // user tabs would never become read-only.
            AddChildView(tn);
            // Kept for the exported-nodes CanDelete rule, which refuses to remove the node whose
            // Id equals this own network's NccId.
            ownNetwork = ViewModel.service.GetOwnNetwork();
            InitExportedNodesCollection(context);
            InitUserLinks(context);
            // Runs last, so for dependent networks the license tab is added after the node and
            // user collections.
            InitLicenseConstraints();
        }

        #endregion

        #region Properties

        /// <summary>
        /// True when any TrustedNetworkViewModel child reports a dependent, untrusted network. It
        /// is read only while the collections are built, so their read-only state is fixed at
        /// construction.
        /// </summary>
        private bool IsDependendAndUntrusted
        {
            get { return Children.OfType<TrustedNetworkViewModel>().Any(network => network.IsDependentAndUntrusted); }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Возвращает ошибки валидации
        /// </summary>
        /// <returns> Ошибки валидации </returns>
        public override System.Collections.Generic.IEnumerable<string> GetValidationErrors()
        {
            // Base errors come first, followed by the license-constraint errors.
            var errors = base.GetValidationErrors().ToList();
            // licenseConstraints stays null unless the network is Dependent, so this check applies
            // to every other network type.
            if (licenseConstraints != null)
            {
                errors.AddRange(licenseConstraints.Validate(false));
            }

            return errors;
        }

        /// <summary>
        ///     Проверка наличия несохраненных изменений
        /// </summary>
        /// <returns> true если имеются изменения </returns>
        public override bool HasChanges()
        {
            // The license tab is checked first and short-circuits: if it has changes, the base
            // children are not checked.
            if (licenseConstraints != null)
            {
                if (licenseConstraints.HasChanges())
                {
                    return true;
                }
            }

            return base.HasChanges();
        }

        /// <summary>
        /// Сохранение свойств
        /// </summary>
        /// <returns>Объект с информацией о результате сохранения</returns>
        public override SaveDataResult SaveData()
        {
            // Records whether the license section was saved, so the confirmation message can be
            // shown later.
            bool licenseSectionChanged = false;
            // When the interface is blocked, nothing is saved; the method falls through to the
            // blocked-UI message and returns a failed result.
            if (!GlobalParams.IsInterfaceBlocked)
            {
                SaveDataResult result;
                if (licenseConstraints != null)
                {
                    if (licenseConstraints.HasChanges())
                    {
                        // The license section is saved before any DTO child, whatever the outcome
                        // of the child save below.
                        licenseConstraints.SaveData();
                        licenseSectionChanged = true;
                    }
                }

                // Only the first dirty DtoObjectViewModel child is saved, and its result is
                // returned straight away. For example, if both the properties child and a later
                // child are dirty, only the first is saved in this call, and the license message
                // below is skipped even when licenseSectionChanged is true.
                foreach (var child in Children.OfType<DtoObjectViewModel>())
                {
                    if (child.IsDirty)
                    {
                        result = child.SaveData();
                        return result;
                    }
                }

                // Reached only when no DTO child was dirty, so the license-distribution message
                // appears only in that case.
                if (licenseSectionChanged)
                {
                    CustomMessageBox.Show(Resources.LicenceDistributionUpdated);
                }

                return new SaveDataResult(true);
            }

            // The blocked-UI message is shown only if there was something to save; the result is
            // false either way.
            if (Children.OfType<DtoObjectViewModel>().Any(c => c.IsDirty))
            {
                CustomMessageBox.Show(new BlockedUIMessageBoxViewModel(GlobalParams.BlockType), 400);
            }

            return new SaveDataResult(false);
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Обработчик события "Произошли события ВиПНет"
        /// </summary>
        /// <param name="sender"> Источник события </param>
        /// <param name="args"> Параметры </param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            base.OnEventsOccured(sender, args);

            // Keeps composite association events whose identifier list contains this network's Id
            // and whose type is NetworkWithExportedObject; one matching event is enough.
            if (args.EventsData.OfType<CompositeAssociationEventData>()
                    .Where(tmpArg => tmpArg.ObjectIdentifiers.Contains(DtoProxy.Id))
                    .Any(tmpArg => (AssociationType.NetworkWithExportedObject == tmpArg.AssociationType)))
            {
                // Both collections are cleared and refreshed, because a change to an
                // exported-object association can affect the linked users as well as the exported
                // nodes.
                linkedUsers.ClearCheckedItemsWithRefresh();
                exportedNodes.ClearCheckedItemsWithRefresh();
            }
        }

        /// <summary>
        ///     Инициализация коллекции экспортированных узлов
        /// </summary>
        /// <param name="context"> Контекст данных </param>
        private void InitExportedNodesCollection(IModelContext<BaseDto> context)
        {
            // The hash delegate returns a fixed string for every instance. CheckIsDirty is nulled,
            // which leaves this collection's dirty check to its own handling.
            exportedNodes = new CollectionViewModel<NetworkNodeDto>(context)
                                {
                                    GetHashStringDelegate = () => "3FBE8841-ECCA-4B6F-8003-3A3D6D1B64B1",
                                    Name = Resources.NetworkNodes2,
                                    Description = Resources.NetworkNodesParticipatingInInterNetworking,
                                    GroupName = Resources.Properties,
                                    CheckIsDirty = null
                                };
            // The loader is bound to this network's Id, so the collection lists only the nodes
            // exported for this network.
            exportedNodes.AddDataLoader(new GetExportedNetworkNodesLoader(DtoProxy.Id));
            exportedNodes.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;
            exportedNodes.UseCheckingBehavior = true;
            exportedNodes.Commands.Add(new AddNetworkNodeToExportedObjectsCommand());
            exportedNodes.Commands.Add(new DeleteNetworkNodeFromExportedObjectsCommand());
            // Blocks deletion of two nodes: this network's own gateway coordinator, and the node
            // whose Id equals the own network's NccId. Every other node can be deleted.
            exportedNodes.CanDelete =
                dtoModel => dtoModel.Id != DtoProxy.OwnGateCoordinator && dtoModel.Id != ownNetwork.NccId;
            // For a dependent, untrusted network the collection becomes read-only, and each
            // CommandBase command is turned off in that state so add and delete cannot run.
            if (IsDependendAndUntrusted)
            {
                exportedNodes.ReadOnly = true;
                foreach (var command in exportedNodes.Commands.OfType<CommandBase>())
                {
                    command.EnabledInReadOnlyState = false;
                }
            }

            // Shares its help topic with the linked-users collection.
            exportedNodes.HelpTopicIdentifier = "Properties_Partner_Network_Hosts_Users.htm";
            AddChildView(exportedNodes);
        }

        /// <summary>
        /// Инициализация лицензионной информации
        /// </summary>
        private void InitLicenseConstraints()
        {
            // Only dependent networks get a license tab; for any other type, licenseConstraints
            // stays null.
            if (DtoProxy.NetworkType != NetworkType.Dependent)
            {
                return;
            }

            // Selects license records whose Network.Id is this network's Id.
            var queryOwn = new QueryObject(DomainModel.License);
            queryOwn.Filters["Network.Id"] = DtoProxy.Id;
            // The applied-task query has no filters, so every applied task is loaded and passed to
            // the license view model.
            var queryAppliedTasks = new QueryObject(DomainModel.AppliedTask);

            var appliedTasks =
                ViewModel.service.GetEntityObjectsByQuery(queryAppliedTasks).OfType<AppliedTaskDto>().ToList();
            var mandatoryConstraints = new[]
                                           {
                                               LicenseCategory.NetworkObjectsLimitCount, 
                                               LicenseCategory.NetworkObjectsLimitCount, 
                                               LicenseCategory.NetworkObjectsLimitCount
                                           };
            var networkLicenseDto = ViewModel.service.GetAvailableLicenseConstraints(null);
            // First() throws InvalidOperationException if the query returns no LicenseDto, so a
            // dependent network is expected to have a license record.
            var license = ViewModel.service.GetEntityObjectsByQuery(queryOwn).OfType<LicenseDto>().First();

            // Three descriptions are built: a combined total made by adding the free license info
            // to this network's license info, the free license on its own, and the license
            // distributed to this network, keyed by the network number as a string.
            var freeLicenseInfoList = new System.Collections.Generic.List<LicenseInfoDescription>
                                          {
                                              new LicenseInfoDescription(
                                                  new LicenseDto(networkLicenseDto.LicenseInfo + license.LicenseInfo), 
                                                  LicenseInfoType.None, 
                                                  "General", 
                                                  null, 
                                                  true,
                                                  false,
                                                  false), 
                                              new LicenseInfoDescription(networkLicenseDto, LicenseInfoType.None, "Value", Resources.FreeLicense, true, true, false), 
                                              new LicenseInfoDescription(
                                                  license, LicenseInfoType.None, DtoProxy.Number.ToString(), Resources.Distributed)
                                          };

            // The view model receives the network number, the three descriptions, the applied
            // tasks and the mandatory categories; its hash is a fixed string.
            licenseConstraints = new DistributeLicenseConstraintsForDependentNetworkViewModel(
                DtoProxy.Number, 
                freeLicenseInfoList, 
                appliedTasks, 
                mandatoryConstraints)
                                     {
                                         Description = Resources.DependentNetworkLicenseConstraints, 
                                         Name = Resources.LicenseLimitations, 
                                         GroupName = Resources.Properties, 
                                         Information = Resources.ClickOnCellToEditLicenseConstraint, 
                                         ModelHash = "F3731C4B-2944-480C-A81E-1307AB166830"
                                     };
            // The load command is given the constraints view model so it can fill it from a file.
            licenseConstraints.Commands.Add(new LoadLicenseConstraintsFromFileCommand(licenseConstraints)
                                                {
                                                    Name = Resources.LoadLicenseConstraints
                                                });
            licenseConstraints.Commands.Add(new SaveLicenseFileForNetworkCommand { Name = Resources.SaveLicense2 });
            licenseConstraints.HelpTopicIdentifier = "Setting_License_Subord_Network.htm";
            // Captures the license info as loaded. Later edits are compared against this snapshot,
            // not against the current saved state.
            var networkLicenseInfo = license.LicenseInfo;
            // Adds "Description" to ChangedProperties unless the edited value for this network is
            // unchanged. For example, if the stored value is 10, setting this network's member to
            // 10 returns early, while setting it to 12 adds "Description". A missing member, or a
            // stored unlimited value, always adds it.
            licenseConstraints.LicenseChanged += (sender, args) =>
                {
                    // The sender is cast without a check, so this handler relies on being raised
                    // by a CustomLicenseProperty.
                    var source = (CustomLicenseProperty)sender;
                    // Finds the stored property of the same type as the section being edited.
                    LicenseProperty storedLicenseProperty =
                        networkLicenseInfo.GetPropertyWithSameType(source.LicenseSectionProperty);
                    if (source.Members[networkLicenseInfo.NetworkInformation.NetworkNumber.ToString()] != null)
                    {
                        // Unlimited stored values skip the equality test, so any edit of them
                        // counts as a change.
                        if (!storedLicenseProperty.Value.IsUnlimited)
                        {
                            if (source.Members[networkLicenseInfo.NetworkInformation.NetworkNumber.ToString()].Equals(
                                storedLicenseProperty.Value))
                            {
                                return;
                            }
                        }
                    }

                    ChangedProperties.Add("Description");
                };
            // Added only for dependent networks, after the node and user collections.
            AddChildView(licenseConstraints);
        }

        /// <summary>
        ///     Загружает модели представления для коллекции пользователей, связанных с сетью
        /// </summary>
        private void InitUserLinks(IModelContext<BaseDto> model)
        {
            // Same setup as the exported nodes: a fixed hash string and a nulled CheckIsDirty.
            linkedUsers = new CollectionViewModel<UserDto>(model)
                              {
                                  GetHashStringDelegate = () => "0344018B-FA34-4CE6-B835-7A83668A09FB",
                                  Description = Resources.OwnUsersParticipatingInInterNetworking,
                                  Name = Resources.Users2,
                                  GroupName = Resources.Properties,
                                  CheckIsDirty = null
                              };
            // The loader is bound to this network's Id.
            linkedUsers.AddDataLoader(new GetUsersLinkedWithUsersAndDivisionsInOtherNetworkLoader(DtoProxy.Id));
            linkedUsers.SetColumnsDelegate = SetColumnsForUserLinks;
            linkedUsers.UseCheckingBehavior = true;
            // Both commands receive Context.Value cast with "as", so they get null if the context
            // value is not a NetworkDto.
            linkedUsers.Commands.Add(new AddUsersToExportedObjectsCommand(Context.Value as NetworkDto));
            linkedUsers.Commands.Add(new ShowAvailableUsersForExportCommand(Context.Value as NetworkDto));
            linkedUsers.Commands.Add(new DeleteUserFromExportedObjectsCommand());
            // Uses the same read-only rule as the exported nodes, so both collections are locked
            // or unlocked together.
            if (IsDependendAndUntrusted)
            {
                linkedUsers.ReadOnly = true;
                foreach (var command in linkedUsers.Commands.OfType<CommandBase>())
                {
                    command.EnabledInReadOnlyState = false;
                }
            }

            linkedUsers.HelpTopicIdentifier = "Properties_Partner_Network_Hosts_Users.htm";
            AddChildView(linkedUsers);
        }

        /// <summary>
        ///     Устанавливает колонки заполнения для пользователей сети
        /// </summary>
        private void SetColumnsForUserLinks(ColumnModelCollection columnCollection)
        {
            // Only three columns can ever be shown. ObjectName is always visible and cannot be
            // hidden. InnerNetworkId and Description start hidden, but the user may show them.
            foreach (GridColumnModel item in columnCollection)
            {
                if (item.Name == "ObjectName")
                {
                    item.TemplateName = "NodeNameTemplate";
                    item.DisplayIndex = 1;
                    item.IsVisible = true;
                    item.CanChangeVisibility = false;
                    continue;
                }

                // Placed second and hidden at first; unlike ObjectName, the user may toggle it.
                if (item.Name == "InnerNetworkId")
                {
                    item.DisplayIndex = 2;
                    item.CanChangeVisibility = true;
                    item.IsVisible = false;
                    continue;
                }

                // Placed third; it behaves like InnerNetworkId.
                if (item.Name == "Description")
                {
                    item.DisplayIndex = 3;
                    item.IsVisible = false;
                    item.CanChangeVisibility = true;
                    continue;
                }

                // Every other column is hidden, cannot be made visible and is left out of the
                // context menu, so the user cannot show it.
                item.ShowInContextMenu = false;
                item.IsVisible = false;
                item.CanChangeVisibility = false;
            }
        }

        #endregion
    }
}
