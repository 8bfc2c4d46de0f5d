/*
 * Builds the editable list of protected IP addresses and ranges for one network node and enforces
 * the licensed tunnel limit for it. Construction loads license data, the hardware-group applied
 * tasks and the range view-models, in that order. Add, edit and delete each change the node's DTO
 * range list, rebuild the view-models through OnContextRefreshed and send the node with
 * ModifyObjects, keeping the returned request id. OnEventsOccured compares incoming events with
 * that id and reloads the context when the server answers with a warning. Tunnel limits are
 * computed lazily and cached until the next refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Определяет базовый класс для view-model, 
    /// отображающей диапазоны защищаемых ip-адресов
    /// и используемой в случаях, когда не предусмотрено
    /// использование шлюзов.
    /// </summary>
    public abstract class TunnelSettingsViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Static, so it is shared by every instance and loaded once by the first constructor that
        /// runs InitHWTasks.
        /// </summary>
        private static IEnumerable<AppliedTaskDto> tasksOfHWGroup;
        /// <summary>
        /// License of the edited node's network. It stays null when no license is found, which
        /// hides the remaining-count display and disables the limit check in ValidateProperty.
        /// </summary>
        private LicenseInfo contextLicenseInfo;
        /// <summary>
        /// Cache for FreezeTunnelsCount; null means not yet computed, and OnContextRefreshed resets
        /// it to null.
        /// </summary>
        private bool? freezeTunnelsCount;
        /// <summary>
        /// Cache for MaxTunnelsCount. It is computed from TunnelsCount at first read and is not
        /// cleared by the TunnelsCount setter, so the maximum stays fixed while the user edits the
        /// count.
        /// </summary>
        private int? maxTunnelsCount;
        private LicenseInfo ownLicenseInfo;
        private NetworkDto ownNetwork;
        /// <summary>
        /// Id of the last ModifyObjects request; OnEventsOccured reacts only to events that carry
        /// it.
        /// </summary>
        private Guid requestId = Guid.Empty;

        /// <summary>
        /// The Init calls run inside this base constructor, so the derived NodeDto and
        /// TunnelIPRangeDtos overrides must already work before any derived constructor body runs.
        /// </summary>
        protected TunnelSettingsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "TunnelSettingsTemplate";

            AddCommand = new DelegateCommand { ExecuteDelegate = OnAddCommand };
            EditCommand = new DelegateCommand { ExecuteDelegate = OnEditCommand, CanExecuteDelegate = OnCanExecuteEdit };
            DeleteCommand = new DelegateCommand { ExecuteDelegate = OnDeleteCommand, CanExecuteDelegate = OnCanExecuteDelete };

            // Only a change of TunnelsCount marks the object dirty, because range changes are sent
            // at once by the commands.
            CheckIsDirty = () => ChangedProperties.Contains("TunnelsCount");

            // License data is loaded first; the HW tasks are needed by FreezeTunnelsCount, and the
            // range list needs TunnelIPRangeDtos.
            InitLicenseInformation();
            InitHWTasks();
            InitializeTunnels();
        }

        #region Commands

        /// <summary>
        /// Открывает диалог добавления защищаемого
        /// ip-диапазона/ip-адреса.
        /// </summary>
        public ICommandBase AddCommand
        {
            get; set;
        }

        /// <summary>
        /// Удаляет выбранные ip-диапазоны/ip-адреса.
        /// </summary>
        public ICommandBase DeleteCommand
        {
            get; set;
        }

        /// <summary>
        /// Открывает диалог редактирования
        /// выбранного ip-диапазона/ip-адреса.
        /// </summary>
        public ICommandBase EditCommand
        {
            get; set;
        }

        #endregion

        /// <summary>
        /// Признак, которым определяется, 
        /// что для редактируемой сущности доступно изменение
        /// количество еще не добавленных туннелей.
        /// </summary>
        [ContextDependentProperty]
        public bool FreezeTunnelsCount
        {
            get 
            {
                // The node counts as frozen when it has at least one registration of a
                // hardware-group applied task; the query runs once per refresh.
                if (freezeTunnelsCount == null)
                {
                    freezeTunnelsCount = GetHWAppliedTasksRegistrations().Any();
                }

                return freezeTunnelsCount.Value;
            }
        }

        /// <summary>
        /// Значение, которым определяется, 
        /// что для редактируемой сущности показывает остаток
        /// неразрешённых туннелей.
        /// </summary>
        public bool IsShowRemainingTunnelsCount
        {
            // True only when InitLicenseInformation found a license for the node's network.
            get { return contextLicenseInfo != null; }
        }

        /// <summary>
        /// Количество разрешённых для данного редактируемого
        /// объекта туннелей.
        /// </summary>
        [ContextDependentProperty]
        public int MaxTunnelsCount
        {
            get
            {
                // Example: a limit of 100, 40 tunnels used in the network and 10 on this node
                // gives min(65535, 100 - 40 + 10) = 70. The node's own count is added back because
                // the network total already includes it.
                if (maxTunnelsCount == null)
                {
                    if (!FreezeTunnelsCount)
                    {
                        // Falls back to the own license when none was found for the node's
                        // network.
                        var licenseInfo = contextLicenseInfo ?? ownLicenseInfo;

                        if (licenseInfo.NetworkObjects.TunnelsCount.IsUnlimited)
                        {
                            // The unlimited case is capped at 65535, the same ceiling the limited
                            // branch uses.
                            maxTunnelsCount = 65535;
                        }
                        else
                        {
                            var value = licenseInfo.NetworkObjects.TunnelsCount.GetIntValuerOrDefaultUnlimitedValue();

                            maxTunnelsCount = Math.Min(65535, value - ViewModel.service.GetNetworkStatistics(Context.Proxy.NetworkId).TunnelsCount + TunnelsCount);
                        }
                    }
                    else
                    {
                        // When frozen, the maximum is the count stored on the proxy, so the user
                        // cannot go above the current value.
                        maxTunnelsCount = Context.Proxy.TunnelsCount;
                    }
                }

                return maxTunnelsCount.Value;
            }
        }

        /// <summary>
        /// Описание максимального количества туннелей.
        /// </summary>
        public string MaxTunnelsCountDescription
        {
            get
            {
                // The colon is added only when no remaining count follows the caption.
                return string.Format(Resources.MaxTunnelsCount, IsShowRemainingTunnelsCount ? string.Empty : ":");
            }
        }

        /// <summary>
        /// Остаток разрешённых туннелей.
        /// </summary>
        private int RemainingTunnelsCount
        {
            get
            {
                // Frozen nodes report the whole maximum; otherwise, with a maximum of 70 and 15
                // tunnels set, 55 remain.
                return FreezeTunnelsCount ? MaxTunnelsCount : MaxTunnelsCount - TunnelsCount;
            }
        }

        /// <summary>
        /// Строковое представление остатка доступных туннелей.
        /// </summary>
        [ContextDependentProperty]
        public string RemainingTunnelsCountText
        {
            get
            {
                // The remaining count is shown only for nodes of the own network; for nodes of any
                // other network the text is empty.
                if (NodeDto.NetworkId != ownNetwork.Id)
                {
                    return string.Empty;
                }

                return FreezeTunnelsCount ?
                        Resources.FixedTunnelsCount :
                        string.Format(Resources.RemainingTunnelsCount, RemainingTunnelsCount);
            }
        }

        protected abstract NetworkNodeDto NodeDto
        {
            get;
        }

        /// <summary>
        /// Текущий защищаемый туннель.
        /// </summary>
        [ContextDependentProperty]
        public TunnelIPRangeViewModel SelectedTunnelIpRange
        {
            get; set;
        }

        /// <summary>
        /// Возвращает или задает коллекцию view-model,
        /// используемых для отображения сущности, 
        /// описывающей диапазон разложения туннелей.
        /// </summary>
        [ContextDependentProperty]
        public List<TunnelIPRangeViewModel> TunnelIPRanges
        {
            get; protected set;
        }

        protected abstract List<TunnelIPRangeDto> TunnelIPRangeDtos
        {
            get;
        }

        /// <summary>
        /// Возвращает или задает количество туннелей.
        /// </summary>
        [ContextDependentProperty]
        public int TunnelsCount
        {
            // Read through dynamic, so a derived NodeDto type without TunnelsCount fails at run
            // time with a binder error instead of at compile time.
            get
            {
                // Число туннелей есть у координатора и у Endpoint, но не в базовом NetworkNodeDto.
                return ((dynamic)NodeDto).TunnelsCount;
            }

            set
            {
                // Writes and notifications happen only on a real change, so rebinding the same
                // value neither marks the property changed nor raises events.
                if (((dynamic)NodeDto).TunnelsCount != value)
                {
                    ((dynamic)NodeDto).TunnelsCount = value;

                    Notify("TunnelsCount");
                    Notify("MaximumTunnelsCount");
                    Notify(() => RemainingTunnelsCount);
                    Notify(() => RemainingTunnelsCountText);
                }
            }
        }

        /// <summary>
        /// Выполняет поиск ошибок контракта данных.
        /// </summary>
        /// <returns>
        /// Возвращает перечисление строк с описанием выявленных ошибок.
        /// </returns>
        public override IEnumerable<string> GetValidationErrors()
        {
            // No contract errors are reported here; the tunnel limit is checked per property in
            // ValidateProperty.
            yield break;
        }

        protected override void OnContextRefreshed()
        {
            // The list is rebuilt with new view-model instances, so the old selection is kept only
            // to find its replacement by address values.
            var oldSelectedTunnelIpRange = SelectedTunnelIpRange;
            InitializeTunnels();

            TunnelIPRangeViewModel newSelectedTunnelIpRange = null;
            if (oldSelectedTunnelIpRange != null)
            {
                newSelectedTunnelIpRange = FindTunnelIpRange(oldSelectedTunnelIpRange);
            }

            // Clearing both caches makes the next reads of FreezeTunnelsCount and MaxTunnelsCount
            // query the service again.
            freezeTunnelsCount = null;
            maxTunnelsCount = null;

            base.OnContextRefreshed();

            // The selection is restored after the base refresh and then announced. It becomes null
            // if no rebuilt entry has the same addresses.
            SelectedTunnelIpRange = newSelectedTunnelIpRange;
            Notify(() => SelectedTunnelIpRange);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Events from other requests are ignored here and only passed on to the base handler.
            if (args.RequestId == requestId)
            {
                var operations = args.EventsData.OfType<InformationData>();

                // A warning reply to our own modification reloads the context from the server and
                // rebuilds the list, so the view shows what was actually stored.
                if (operations.Any(x => x.MessageType == MessageType.Warning))
                {
                    Context.Refresh();
                    OnContextRefreshed();
                }
            }

            base.OnEventsOccured(sender, args);
        }

        protected override string ValidateProperty(string columnName)
        {
            // An error is returned only when all four hold: the column is TunnelsCount, a network
            // license is known, that license belongs to the own network number, and the count
            // exceeds the maximum. Example: a maximum of 70 with 71 tunnels fails.
            if (string.Equals(columnName, "TunnelsCount") && 
                IsShowRemainingTunnelsCount && 
                contextLicenseInfo.NetworkInformation.NetworkNumber == ownLicenseInfo.NetworkInformation.NetworkNumber && 
                TunnelsCount > MaxTunnelsCount)
            {
                return Resources.MaxTunnelsCountIsExceeded;
            }

            return base.ValidateProperty(columnName);
        }

        /// <summary>
        /// Two entries match when they are in the same mode and their address strings match,
        /// ignoring case. Single-address entries compare SingleIP only, and ranges compare both
        /// ends.
        /// </summary>
        private static bool IsIpRangeViewModelEqual(TunnelIPRangeViewModel ipRange, TunnelIPRangeViewModel otherIpRange)
        {
            var isEqual = otherIpRange.UseSingleIPAddress == ipRange.UseSingleIPAddress;
            if (!isEqual)
            {
                return false;
            }

            if (ipRange.UseSingleIPAddress)
            {
                return string.Equals(otherIpRange.SingleIP, ipRange.SingleIP, StringComparison.OrdinalIgnoreCase);
            }

            return string.Equals(otherIpRange.IPLeft, ipRange.IPLeft, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(otherIpRange.IPRight, ipRange.IPRight, StringComparison.OrdinalIgnoreCase);
        }

        private bool CheckDnsAndWinsIpAddresses(IEnumerable<TunnelIPRangeViewModel> vmToRemove)
        {
            var ipAddresses = GetDnsAndWinsIpAddresses();

            var areInTunnel = ipAddresses.Select(ipAddress => vmToRemove.Any(tunnelIpRange => tunnelIpRange.UseSingleIPAddress ?
                                                                ipAddress.ToString() == tunnelIpRange.SingleIP :
                                                                tunnelIpRange.IPRight != null && IPAddressHelper.IsIpAddressInRange(ipAddress.ToString(), tunnelIpRange.IPLeft.ToString(), tunnelIpRange.IPRight.ToString())))
                                .All(inTunnel => !inTunnel);

            return areInTunnel;
        }

        /// <summary>
        /// Returns true when a DNS or WINS server address registered on the node lies inside the
        /// previous entry but not inside the edited one.
        /// </summary>
        private bool IsDnsOrWinsIpAddressDropped(TunnelIPRangeDto oldRange, TunnelIPRangeViewModel newRange)
        {
            // The old entry is read from the DTO, where a null IPRight marks a single address. The
            // new entry is read from the view-model, where the flag decides.
            var ipAddresses = GetDnsAndWinsIpAddresses();

            return ipAddresses.Any(ipAddress =>
                (oldRange.IPRight == null ?
                    ipAddress == oldRange.IPLeft.ToString() :
                    IPAddressHelper.IsIpAddressInRange(ipAddress, oldRange.IPLeft.ToString(), oldRange.IPRight.ToString())) &&
                !(newRange.UseSingleIPAddress ?
                    ipAddress == newRange.SingleIP :
                    newRange.IPRight != null && IPAddressHelper.IsIpAddressInRange(ipAddress, newRange.IPLeft.ToString(), newRange.IPRight.ToString())));
        }

        /// <summary>
        /// The DNS and WINS server addresses registered on the node.
        /// </summary>
        private IEnumerable<string> GetDnsAndWinsIpAddresses()
        {
            // Selects registrations of the two DHCP option tasks (DNS server list and WINS server
            // list) that belong to this node.
            var queryObject = new QueryObject(DomainModel.AppliedTaskRegistration, false, false);
            queryObject.Filters.AddProperty("AppliedTaskCode", new[] { AppliedTaskNumber.RegisterDhcpOptionDhcpServerDnsServerIpAddressList, AppliedTaskNumber.RegisterDhcpOptionDhcpServerWinsIpAddressList }, FilterOperator.In);
            queryObject.Filters["NetworkNode"] = NodeDto.Id;

            var atrs = ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskRegistrationDto>();

            return atrs.Select(atr => atr.AdditionalProperties[AppliedTaskRegistrationPropertyName.IpAddress])
                       .SelectMany(adrs => (adrs.GetValue() as string).Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries));
        }

        private IPRangeDialogModel CreateIpRangeDialogModel()
        {
            // The DTO behind the selection identifies the entry being edited.
            var oldTunnel = SelectedTunnelIpRange.Context.Value as TunnelIPRangeDto;

            // Ranges lists every other entry; the edited one is left out by comparing DTOs.
            // ContextView is the selected view-model itself, so the dialog edits it in place, and
            // Reset undoes that on cancel.
            var dialog = new IPRangeDialogModel
                         {
                             SizeToContent = SizeToContent.WidthAndHeight,
                             CanResize = false, 
                             ShowMaximizeButton = false, 
                             DialogTitle = Resources.IPAddressOrRange,
                             Ranges = TunnelIPRanges.Where(model => !Equals(
                                                                                model.Context.Value as TunnelIPRangeDto,
                                                                                oldTunnel)).ToArray()
                         };
            // OK stays disabled while the edited entry has validation errors.
            dialog.OkCommand.CanExecuteDelegate = (o) => SelectedTunnelIpRange != null && !SelectedTunnelIpRange.GetValidationErrors().Any();

            dialog.ContextView = SelectedTunnelIpRange;

            return dialog;
        }

        /// <summary>
        /// IPAddress.Parse throws on text it cannot read, so this relies on the dialog having
        /// allowed OK only for an entry without validation errors.
        /// </summary>
        private TunnelIPRangeDto CreateTunnelIpRangeDtoFromViewModel(TunnelIPRangeViewModel tunnelViewModel)
        {
            // создаем модель TunnelIPRangeDto; незадействованый адрес
            // устанавливаем согласно правилам, определнным в TunnelIPRangeDto
            var newTunnelDto = new TunnelIPRangeDto
                            {
                                IPLeft = tunnelViewModel.UseSingleIPAddress ? IPAddress.Parse(tunnelViewModel.SingleIP) : IPAddress.Parse(tunnelViewModel.IPLeft),
                                IPRight = tunnelViewModel.UseSingleIPAddress ? null : IPAddress.Parse(tunnelViewModel.IPRight)
                            };

            return newTunnelDto;
        }

        private TunnelIPRangeViewModel FindTunnelIpRange(TunnelIPRangeViewModel oldSelectedTunnelIpRange)
        {
            // Returns the first entry with the same addresses, or null when none matches.
            var newSelectedTunnelIpRange = TunnelIPRanges.FirstOrDefault(x =>
                                {
                                    return IsIpRangeViewModelEqual(oldSelectedTunnelIpRange, x);
                                });

            return newSelectedTunnelIpRange;
        }

        private IEnumerable<AppliedTaskRegistrationDto> GetHWAppliedTasksRegistrations()
        {
            // Counts registrations of the cached hardware-group tasks on the proxy node; an empty
            // task list yields an empty filter set.
            var queryObject = new QueryObject(DomainModel.AppliedTaskRegistration, false, false);
            queryObject.Filters.AddProperty("AppliedTask", tasksOfHWGroup.Select(task => task.Id).ToArray(), FilterOperator.In);
            queryObject.Filters["NetworkNode"] = Context.Proxy.Id;

            return ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskRegistrationDto>();
        }

        private void InitHWTasks()
        {
            // The loaded set is reused by every later instance and is never reloaded.
            if (tasksOfHWGroup != null)
            {
                return;
            }

            var queryObject = new QueryObject(DomainModel.AppliedTask, false, false);
            // The tasks are chosen by the codes used as keys of the helper's tunnel-count table.
            queryObject.Filters.AddProperty("Code", HwAppliedTaskRegistrationHelper.AppliedTaskNumberTunnelsCount.Keys.ToArray(), FilterOperator.In);
            queryObject.IsDeepLoad = false;

            var tasks = ViewModel.service.GetEntityObjectsByQuery(queryObject);

            tasksOfHWGroup = tasks.OfType<AppliedTaskDto>();
        }

        private void InitializeTunnels()
        {
            // Each DTO is wrapped in its own copy context. Single-address mode is taken from a
            // null IPRight, and the list is sorted afterwards.
            TunnelIPRanges = TunnelIPRangeDtos.Select(tunnel => new TunnelIPRangeViewModel(ContextFactory.GetCopyContext(tunnel))
                                               {    
                                                   UseSingleIPAddress = tunnel.IPRight == null
                                               })
                                        .ToList();
            SortTunnels();
        }

        private void InitLicenseInformation()
        {
            // The own license and own network are always loaded. They feed the fallback limit, the
            // own-network text check and the network-number comparison in validation.
            ownLicenseInfo = ViewModel.service.GetOwnLicense().LicenseInfo;
            ownNetwork = ViewModel.service.GetOwnNetwork();

            var queryObject = new QueryObject(DomainModel.License, false, false);
            queryObject.Filters["Network.Id"] = Context.Proxy.NetworkId;

            var licenses = ViewModel.service.GetEntityObjectsByQuery(queryObject);
            // Only the first license found for the network is used.
            var license = licenses.OfType<LicenseDto>().FirstOrDefault();

            if (license != null)
            {
                contextLicenseInfo = license.LicenseInfo;
            }
        }

        private void OnAddCommand(object parameter)
        {
            // The factory DTO only backs the dialog. What is stored is a fresh DTO built from the
            // edited values after OK.
            var newTunnel = ModelsFactory.Create<TunnelIPRangeDto>();

            var newTunnelModel = new TunnelIPRangeViewModel(ContextFactory.GetCopyContext(newTunnel));

            var dialog = new IPRangeDialogModel
            {
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false, 
                ShowMaximizeButton = false, 
                DialogTitle = Resources.IPAddressOrRange,
                Ranges = TunnelIPRanges.ToArray()
            };

            dialog.OkCommand.CanExecuteDelegate = o => !newTunnelModel.GetValidationErrors().Any();
            dialog.ContextView = newTunnelModel;

            var dialogResult = this.AddCommand.DialogService.ShowDialog(dialog);

            if (dialogResult == true)
            {
                // создаем модель TunnelIPRangeDto
                var newTunnelDto = CreateTunnelIpRangeDtoFromViewModel(newTunnelModel);

                // добавляем новую модель во вьюмодель
                TunnelIPRanges.Add(newTunnelModel);

                // делаем текущей
                SelectedTunnelIpRange = newTunnelModel;

                // добавляем новый объект в текущую модель
                TunnelIPRangeDtos.Add(newTunnelDto);

                // The refresh rebuilds the list from the DTOs and reselects the new entry by its
                // addresses, so the view-model added above is replaced.
                OnContextRefreshed();

                // отправка сообщения об изменении DTO-объектов(N)
                requestId = ViewModel.service.ModifyObjects(new List<BaseDto>() { NodeDto });
            }
        }

        private bool OnCanExecuteDelete(object parameter)
        {
            // The parameter is the list of selected items. Delete needs at least one item, while
            // edit needs exactly one.
            var items = parameter as IList;
            return items != null && items.Count > 0;
        }

        private bool OnCanExecuteEdit(object parameter)
        {
            var items = parameter as IList;
            return items != null && items.Count == 1;
        }

        private void OnDeleteCommand(object parameter)
        {
            var parentWindow = AddCommand.DialogService.GetActiveWindow();
            // A null parameter throws here; the CanExecute check is what keeps that from happening
            // in normal use.
            var selectedItems = (parameter as IList).OfType<TunnelIPRangeViewModel>().ToList();

            var messageModel =
                new MessageBoxViewModel
                {
                    YesButtonText = Resources.delete2,
                    IsCancelButtonVisible = true,
                    IsNoButtonVisible = false,
                    ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                    Caption = parentWindow.Title
                };

            // When a removed entry covers a DNS or WINS address, the message warns that the
            // address will also leave those lists and shows the extra description.
            if (!CheckDnsAndWinsIpAddresses(selectedItems))
            {
                messageModel.Message = Resources.SomeOfIPAddressAreAlreadyInDnsOrWinsServersList;
                messageModel.Description = Resources.IPAddressWillBeDeletedFromTunnelledAndDnsAndWinsList;
                messageModel.ShowAdditionalInfo = true;
            }
            else
            {
                messageModel.Message = Resources.SelectedIPAddressesAndRangesWillBeDeleted;
                messageModel.ShowAdditionalInfo = false;
            }

            var messageBoxResult = CustomMessageBox.Show(messageModel, 400d);

            if (messageBoxResult != true)
            {
                return;
            }

            var selectedTunnels = (from item in selectedItems
                                    select item.Context.Value).OfType<TunnelIPRangeDto>();
                    
            foreach (var selectedTunnel in selectedTunnels)
            {
                // Entries are matched by both ends, so every DTO with the same addresses is
                // removed, duplicates included.
                TunnelIPRangeDtos.RemoveAll(tunnelIpRangeDto =>
                                            {
                                                return(Equals(tunnelIpRangeDto.IPLeft, selectedTunnel.IPLeft)
                                                        && Equals(tunnelIpRangeDto.IPRight, selectedTunnel.IPRight));
                                            });
            }

            // The chosen view-models are removed from the current list before the refresh rebuilds
            // it.
            selectedItems.ForEach(x => TunnelIPRanges.Remove(x));

            OnContextRefreshed();

            // The changed node is sent only after the DTO list and the view are updated.
            requestId = ViewModel.service.ModifyObjects(new List<BaseDto>() { NodeDto });

            InitializeTunnels();
        }

        private void OnEditCommand(object parameter)
        {
            // модель, которая будет отображаться на окне
            var dialog = CreateIpRangeDialogModel();

            // Edits go straight into the selected view-model, so every exit path must either write
            // them with UpdateModel or undo them with Reset.
            var dialogResult = this.EditCommand.DialogService.ShowDialog(dialog);

            if (dialogResult == true)
            {
                // The check compares the previous values with the edited ones, after the dialog has
                // closed with OK but before UpdateModel writes them to the DTO.
                if (IsDnsOrWinsIpAddressDropped(SelectedTunnelIpRange.Context.Value as TunnelIPRangeDto, SelectedTunnelIpRange))
                {
                    var parentWindow = AddCommand.DialogService.GetActiveWindow();
                    var messageModel =
                        new MessageBoxViewModel
                        {
                            ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                            Caption = parentWindow.Title,
                            Message = Resources.SomeOfIPAddressWillNotBeIncludedInTunnelledList,
                            ShowAdditionalInfo = true,
                            Description = Resources.IPAddressWillBeRemovedFromDnsAndWinsServersList,
                            YesButtonText = Resources.Edit5,
                            IsCancelButtonVisible = true,
                            IsNoButtonVisible = false
                        };

                    var result = CustomMessageBox.Show(messageModel, 400d);

                    if (result != true)
                    {
                        // Declining the warning drops the edited values and leaves the DTO
                        // unchanged.
                        SelectedTunnelIpRange.Reset();
                        return;
                    }
                }

                // UpdateModel writes the accepted values to the DTO before the refresh rebuilds
                // the list from it.
                SelectedTunnelIpRange.UpdateModel();

                OnContextRefreshed();

                requestId = ViewModel.service.ModifyObjects(new List<BaseDto>() { NodeDto });
            }
            else
            {
                // позиционируем ссылку на прежний объект
                SelectedTunnelIpRange.Reset();
            }
        }

        private void SortTunnels()
        {
            // Entries are sorted by their first address: IPLeft for ranges and SingleIP for single
            // addresses. Entries with the same start compare equal, and List.Sort is unstable, so
            // their order among themselves is not kept.
            TunnelIPRanges.Sort((t1, t2) =>
            {
                var t1First = t1.IPLeft ?? t1.SingleIP;
                var t2First = t2.IPLeft ?? t2.SingleIP;

                if (IPAddressHelper.AreEqual(t1First, t2First))
                {
                    return 0;
                }

                if (IPAddressHelper.IsLess(t1First, t2First))
                {
                    return -1;
                }

                return 1;
            });
        }
    }
}
