/*
 * Edits the list of server IP addresses kept in an applied-task registration for a DNS or WINS
 * server task. The constructor loads the applied task to choose the server type, then splits the
 * registration's semicolon-joined IpAddress property into address view models and sorts them.
 * Adding goes through a dialog and then AddTunnel, which may add the address to the network node's
 * tunnelled ranges and save that node; removing asks the user to confirm. After either change,
 * UpdateAdditionalProperty rebuilds the joined string before SaveAppliedTaskRegistration persists
 * the registration, so the property must be rebuilt first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Comparers;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.CoordinatorViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels.ApplicationTaskViewModels.AppliedTaskRegistration
{
    /// <summary>
    /// Модель представления регистрации применённой задачи "Адреса серверов DNS и WINS для Клиента ПО".
    /// </summary>
    public class ServerDnsAndWinsAppliedTaskRegistrationViewModel : AppliedTaskRegistrationViewModel
    {
        /// <summary>
        /// WarningText compares ServerType against DnsServerType, and the confirmation text for
        /// adding a tunnelled address formats ServerType into its description.
        /// </summary>
        private const string DnsServerType = "DNS";
        private const string WinsServerType = "WINS";

        /// <summary>
        /// Each command is created on first access of its property and then reused, so every read
        /// of the property returns the same instance.
        /// </summary>
        private DelegateCommand addIpAddressCommand;
        private DelegateCommand removeIpAddressCommand;

        /// <summary>
        /// Инициализирует экземпляр класса ServerDnsAndWinsAppliedTaskRegistrationViewModel.
        /// </summary>
        /// <param name="context">Контекст подготовленной задачи.</param>
        public ServerDnsAndWinsAppliedTaskRegistrationViewModel(
            IModelContext<BaseDto> context)
            : this(context, null)
        {
        }

        /// <summary>
        /// Инициализирует экземпляр класса ServerDnsAndWinsAppliedTaskRegistrationViewModel.
        /// </summary>
        /// <param name="context">Контекст подготовленной задачи.</param>
        /// <param name="editingNetworkNodeContext">Контекст редактируемого сетевого узла.</param>
        public ServerDnsAndWinsAppliedTaskRegistrationViewModel(
            IModelContext<BaseDto> context,
            IModelContext<BaseDto> editingNetworkNodeContext)
            : base(context, editingNetworkNodeContext)
        { 
            // Тип сервера определяется по коду задачи
            var queryObject = new QueryObject(DomainModel.AppliedTask);
            // The task is fetched by the registration's AppliedTaskId with deep loading off,
            // because only its Code is read below.
            queryObject.Filters.AddProperty("Id", Model.AppliedTaskId);
            queryObject.IsDeepLoad = false;
            var task = ViewModel.service.GetEntityObjectsByQuery(queryObject).OfType<AppliedTaskDto>().FirstOrDefault();
            // Any code other than ServerWINS gives the DNS type.
            ServerType = task.Code == AppliedTaskNumber.ServerWINS
                ? WinsServerType
                : DnsServerType;

            // SelectedIpAddresses starts empty, so RemoveIpAddressCommand stays disabled until the
            // view fills or replaces the selection.
            IpAddresses = new ObservableCollection<CoordinatorIPAddressViewModel>();
            SelectedIpAddresses = new System.Collections.Generic.List<string>();

            // Registration properties are read through the dynamic wrapper's dictionary; only the
            // IpAddress entry is used, and its value is cast to string.
            dynamic data = Dynamic;
            foreach (dynamic item in data.WrappedDictionary)
            {
                if (item.Key == AppliedTaskRegistrationPropertyName.IpAddress)
                {
                    var splittedValue = ((string)item.Value).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    var viewModels = splittedValue.Select(ip => new CoordinatorIPAddressViewModel(ContextFactory.GetCopyContext(new OwnIPAddressDto { Value = ip })));
                    IpAddresses.AddRange(viewModels);
                }
            }

            // SortIpAddresses orders the loaded addresses with IpAddressComparer before the view
            // first reads IpAddresses.
            SortIpAddresses();

            ViewModelTemplate = "ServerDnsAndWinsAppliedTasRegistrationAdditionalPropertiesTemplate";
        }

        /// <summary>
        /// Возвращает команду добавления IP-адреса в список.
        /// </summary>
        public DelegateCommand AddIpAddressCommand => this.addIpAddressCommand ?? (
            this.addIpAddressCommand = new DelegateCommand
            {
                Name = Resources.add3,
                ExecuteDelegate = p => AddIpAddress()
            });
        
        /// <summary>
        /// Возвращает и задаёт список IP-адресов.
        /// </summary>
        public ObservableCollection<CoordinatorIPAddressViewModel> IpAddresses { get; set; }

        /// <summary>
        /// Возвращает команду удаления выбранных IP-адресов из списка.
        /// </summary>
        public DelegateCommand RemoveIpAddressCommand => this.removeIpAddressCommand ?? (
            this.removeIpAddressCommand = new DelegateCommand
            {
                Name = Resources.delete2,
                ExecuteDelegate = p => RemoveIpAddress(),
                CanExecuteDelegate = p => Convert.ToInt32(this.SelectedIpAddresses.Count) > 0
            });

        /// <summary>
        /// Возвращает и задаёт список выбранных IP-адресов.
        /// </summary>
        public IList SelectedIpAddresses { get; set; }
        
        /// <summary>
        /// Возвращает тип сервера, определённый по коду задачи "WINS-сервер".
        /// </summary>
        public string ServerType { get; private set; }

        /// <summary>
        /// Возвращает текст предупреждения.
        /// </summary>
        public string WarningText
        {
            get
            {
                // Any server type other than DNS selects the WINS warning text.
                return this.ServerType == DnsServerType
                    ? Resources.IpAddressesChangeMayLeadToDnsServerRemoval
                    : Resources.IpAddressesChangeMayLeadToWinsServerRemoval;
            }
        }

        /// <summary>
        /// Возвращает сетевой узел.
        /// </summary>
        private NetworkNodeDto NodeDto
        {
            get
            {
                // While a node is being edited, its own DTO is returned, so tunnel ranges added in
                // AddTunnel land on the object that the editor holds.
                if (this.EditingNetworkNodeContext != null)
                {
                    return EditingNetworkNodeContext.Value as NetworkNodeDto;
                }

                // Otherwise the node is queried by the registration's NetworkNodeId on every read;
                // the result is null when the query finds nothing or returns something other than
                // a NetworkNodeDto.
                var appliedTaskRegistrationDto = Context.Value as AppliedTaskRegistrationDto;
                var queryObject = new QueryObject(DomainModel.NetworkNode);
                queryObject.Filters.AddProperty("Id", appliedTaskRegistrationDto.NetworkNodeId);
                return ViewModel.service.GetEntityObjectsByQuery(queryObject).FirstOrDefault() as
                    NetworkNodeDto;
            }
        }

        /// <summary>
        /// Добавляет IP-адрес в list view.
        /// </summary>
        private void AddIpAddress()
        {
            var dto = new OwnIPAddressDto { Value = string.Empty };
            var dialog = new DnsWinsAddressDialogViewModel
            {
                DialogTitle = Resources.IPAddress2,
                SizeToContent = SizeToContent.WidthAndHeight,
                CanResize = false,
                ShowMaximizeButton = false
            };
            var viewModel = new CoordinatorIPAddressViewModel(ContextFactory.GetCopyContext(dto))
            {
                ViewModelTemplate = "CoordinatorIpAddressTemplate"
            };
            // OK is enabled only while the address view model reports no validation errors;
            // ValueInListValidator reports false for an address that is already in the list.
            dialog.OkCommand.CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any();
            dialog.ValueInListValidator = () => !IsListContainsEneteredValue(viewModel.Value);
            dialog.ContextView = viewModel;
            // The list changes only when the dialog returns true and AddTunnel accepts the value;
            // a bad format or a cancelled tunnel confirmation discards the entry.
            if (AddIpAddressCommand.DialogService.ShowDialog(dialog) == true)
            {
                if (!this.AddTunnel(viewModel.Value))
                {
                    return;
                }

                // Steps run in this order: add, rebuild the joined property, save the
                // registration, mark the change, then sort. Sorting replaces the collection, so
                // the notification is raised after it.
                IpAddresses.Add(viewModel);
                UpdateAdditionalProperty();
                SaveAppliedTaskRegistration();

                // "IpAddresses" is recorded once, however many addresses are added.
                if (!ChangedProperties.Contains("IpAddresses"))
                {
                    ChangedProperties.Add("IpAddresses");
                }

                this.SortIpAddresses();
                this.Notify(() => this.IpAddresses);
            }
        }

        /// <summary>
        /// Добавляет туннелируемый адрес в сетевой узел.
        /// </summary>
        /// <param name="enteredValue">Добавляемый IP-адрес.</param>
        /// <returns>Успешно ли добавлен адрес.</returns>
        private bool AddTunnel(string enteredValue)
        {
            IPAddress parsedIpAddress;
            if (!Regex.IsMatch(enteredValue, @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$") ||
                !IPAddress.TryParse(enteredValue, out parsedIpAddress))
            {
                CustomMessageBox.Show(Resources.IPAddressIsIncorrect, this.Name);
                return false;
            }

            // With no node, the address is accepted without any tunnel check.
            var nodeDto = this.NodeDto;
            if (nodeDto == null)
            {
                return true;
            }

            var tunnels = this.GetNodeTunnelIpRanges(nodeDto);
            // A single-address range matches by string equality with IPLeft; any other range is
            // checked with IPAddressHelper.IsIpAddressInRange between IPLeft and IPRight. An
            // address that is already covered needs no change to the node.
            if (tunnels.Any(tunnel => (tunnel.IsSingleIPAddress && tunnel.IPLeft.ToString() == enteredValue) ||
                (!tunnel.IsSingleIPAddress && IPAddressHelper.IsIpAddressInRange(enteredValue, tunnel.IPLeft.ToString(), tunnel.IPRight.ToString()))))
            {
                return true;
            }

            // Cancelling this confirmation rejects the whole addition, not just the tunnel change.
            if (!ConfirmAddingIpAddressToTunnelAddresses())
            {
                return false;
            }

            // The new range has only IPLeft set. For coordinators and endpoints, tunnels is the
            // node's own list, so Add already changes the node, and UpdateTunnels assigns the list
            // back. For other node types the list is a new one, nothing is assigned, and only the
            // node save runs.
            var newTunnel = ModelsFactory.Create<TunnelIPRangeDto>();
            newTunnel.IPLeft = parsedIpAddress;
            tunnels.Add(newTunnel);
            this.UpdateTunnels(nodeDto, tunnels);
            // The node is saved here, before AddIpAddress saves the registration.
            ViewModel.service.ModifyObjects(new List<BaseDto> { nodeDto });
            return true;
        }

        /// <summary>
        /// Подтверждает добавление IP-адреса в список "Туннелируемые адреса".
        /// </summary>
        /// <returns>Подтверждено ли было добавление адреса в список туннелирования.</returns>
        private bool ConfirmAddingIpAddressToTunnelAddresses()
        {
            var messageDialog = new MessageBoxViewModel
            {
                ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                Caption = this.Name,
                Message = Resources.IPAddressIsNotInTunnelledList,
                ShowAdditionalInfo = true,
                Description = string.Format(Resources.IPAddressWillBeAddedToTunnelledList, this.ServerType),
                YesButtonText = Resources.AddIPAddress,
                IsCancelButtonVisible = true,
                IsNoButtonVisible = false
            };
            var result = CustomMessageBox.Show(messageDialog, 400);
            // Any result other than true, such as Cancel or closing the box, counts as refusal.
            return result == true;
        }

        /// <summary>
        /// Подтверждает удаление выбранных IP-адресов из коллекции.
        /// </summary>
        /// <returns>Результат подтверждения пользователем удаления выбранных адресов.</returns>
        private bool ConfirmRemoveIpAddresses()
        {
            var messageDialog = new MessageBoxViewModel
            {
                ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                Caption = Name,
                Message = Resources.DeleteSelectedIPAddresses,
                ShowAdditionalInfo = false,
                YesButtonText = Resources.delete4,
                IsCancelButtonVisible = true,
                IsNoButtonVisible = false
            };
            var result = CustomMessageBox.Show(messageDialog, 400);
            // As with the tunnel prompt, only true confirms removal.
            return result == true;
        }

        /// <summary>
        /// Возвращает список туннелируемых адресов.
        /// </summary>
        /// <param name="nodeDto">Сетевой узел.</param>
        /// <returns>Список туннелируемых адресов.</returns>
        private List<TunnelIPRangeDto> GetNodeTunnelIpRanges(NetworkNodeDto nodeDto)
        {
            // Coordinator and endpoint nodes return their own ranges list, so callers that change
            // it change the node. Other node types get a new empty list on each call.
            if (nodeDto.DomainType == DomainModel.Coordinator)
            {
                return ((CoordinatorDto)nodeDto).TunnelIPRanges;
            }

            if (nodeDto.DomainType == DomainModel.Endpoint)
            {
                return ((EndpointDto)nodeDto).TunnelIPRanges;
            }

            return new List<TunnelIPRangeDto>();
        }

        /// <summary>
        /// Проверяет, содержится ли введённый IP-адрес в списке.
        /// </summary>
        /// <param name="enteredValue">Введённый IP-адрес.</param>
        /// <returns>Содержится ли адрес в списке.</returns>
        private bool IsListContainsEneteredValue(string enteredValue)
        {
            // Comparison is exact string equality, so the check matches only addresses written the
            // same way.
            return this.IpAddresses.Select(model => model.Value).Contains(enteredValue);
        }

        /// <summary>
        /// Удаляет IP-адреса из list view.
        /// </summary>
        private void RemoveIpAddress()
        {
            // With nothing selected, the method returns before sorting or saving.
            if (SelectedIpAddresses.Count == 0)
            {
                return;
            }

            // The selection is copied before any removal, so the loop does not enumerate
            // SelectedIpAddresses while items leave IpAddresses. Selected items of other types are
            // ignored.
            var removingAddresses = SelectedIpAddresses.OfType<CoordinatorIPAddressViewModel>().ToArray();
            var result = ConfirmRemoveIpAddresses();
            if (result)
            {
                foreach (var address in removingAddresses)
                {
                    IpAddresses.Remove(address);
                }
            }
            
            // These steps run whether or not removal was confirmed, so after Cancel the list is
            // still re-sorted, the property rewritten and the registration saved. Unlike
            // AddIpAddress, ChangedProperties is not touched here.
            this.SortIpAddresses();
            this.UpdateAdditionalProperty();
            this.SaveAppliedTaskRegistration();

            this.Notify(() => this.IpAddresses);
        }

        /// <summary>
        /// Сохраняет регистрацию применённой задачи.
        /// </summary>
        private void SaveAppliedTaskRegistration()
        {
            var appliedTaskRegistrationDto = Context.Value as AppliedTaskRegistrationDto;
            // A registration with Id 0 is not written; its rebuilt property stays only in
            // DynamicPropertiesDictionary.
            if (appliedTaskRegistrationDto == null || appliedTaskRegistrationDto.Id == 0)
            {
                return;
            }

            // Only the registration DTO is sent; the node is saved separately in AddTunnel.
            ViewModel.service.ModifyObjects(new List<BaseDto> { appliedTaskRegistrationDto });
        }

        /// <summary>
        /// Сортирует IP-адреса.
        /// </summary>
        private void SortIpAddresses()
        {
            // A new collection is assigned rather than reordered in place, so anything holding the
            // old instance keeps the old order until the IpAddresses notification.
            IpAddresses = new ObservableCollection<CoordinatorIPAddressViewModel>(IpAddresses.OrderBy(vm => vm.Value, new IpAddressComparer()));
        }

        /// <summary>
        /// Обновляет дополнительное свойство задачи.
        /// </summary>
        private void UpdateAdditionalProperty()
        {
            DynamicPropertiesDictionary[AppliedTaskRegistrationPropertyName.IpAddress] =
                new StringMetadata { Value = string.Join(";", IpAddresses.Select(vm => vm.Value)) };
        }

        /// <summary>
        /// Обновляет списка туннелируемых адресов.
        /// </summary>
        /// <param name="nodeDto">Сетевой узел.</param>
        /// <param name="tunnels">Список туннелируемых адресов.</param>
        private void UpdateTunnels(NetworkNodeDto nodeDto, List<TunnelIPRangeDto> tunnels)
        {
            // The two checks are independent; for any other node type nothing is assigned.
            if (nodeDto.DomainType == DomainModel.Coordinator)
            {
                ((CoordinatorDto)nodeDto).TunnelIPRanges = tunnels;
            }
            
            if (nodeDto.DomainType == DomainModel.Endpoint)
            {
                ((EndpointDto)nodeDto).TunnelIPRanges = tunnels;
            }
        }
    }
}
