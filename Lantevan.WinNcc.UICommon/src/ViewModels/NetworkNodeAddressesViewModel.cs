/*
 * Edits the external-network addresses of the network node held in Context.Value: its IP
 * addresses, its DNS names and an MFTP address with an on/off flag. Each add, edit or delete
 * command follows the same path. A dialog or confirmation box runs first. On approval the node
 * DTO's own list is changed, the node is passed to service.ModifyObjects, the observable
 * collection is updated, and "DnsNames" or "IPAddresses" is recorded in ChangedProperties. The
 * sort helpers rebuild the collections from the DTO lists, so the DTO is what the views end up
 * following. Dirty state is derived from ChangedProperties and this file's field list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Validation;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Comparers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.CoordinatorViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.Factories;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления для вкладки адресов узла сети.
    /// </summary>
    public class NetworkNodeAddressesViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Property names that make the tab dirty; ExecuteCheckIsDirty reports true once any of
        /// them is in ChangedProperties, for example "IPAddresses" recorded by the IP commands.
        /// </summary>
        private readonly List<string> dirtyCheckFields = new List<string>
                                                         {
                                                             "DnsNames",
                                                             "IPAddresses",
                                                             "SMTPAddress",
                                                             "UseDnsNames",
                                                             "MftpAddress",
                                                             "UseSMTPAddress",
                                                             "UseMftpAddress"
                                                         };

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        public NetworkNodeAddressesViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "CoordinatorAddressesTemplate";

            Name = Resources.AddressesInExternalNetworks;
            Description = Resources.SettingsOfAddressingOfClientsInExternalNetworks;

            // Routes the base class's dirty check through ExecuteCheckIsDirty instead of counting
            // every changed property.
            CheckIsDirty = ExecuteCheckIsDirty;

            InitCommands();

            // Both sorts rebuild their collections from the node DTO, so they also act as the
            // initial load of DnsNames and IPAddresses.
            SortAddresses();
            SortDnsNames();
            // Clearing after the initial load discards any names recorded during setup, so a
            // freshly opened tab starts with ExecuteCheckIsDirty returning false.
            ChangedProperties.Clear();
        }

        /// <summary>
        /// Команда добавления сетевого имени.
        /// </summary>
        public ICommandBase AddDnsNameCommand { get; protected set; }

        /// <summary>
        /// Команда добавления IP-адреса.
        /// </summary>
        public ICommandBase AddIPAddressCommand { get; protected set; }

        /// <summary>
        /// Команда удаления сетевого имени.
        /// </summary>
        public ICommandBase DeleteDnsNameCommand { get; protected set; }

        /// <summary>
        /// Команда удаления IP-адреса.
        /// </summary>
        public ICommandBase DeleteIPAddressCommand { get; protected set; }

        /// <summary>
        /// Список модификаторов DNS-имён.
        /// </summary>
        [ContextDependentProperty]
        public ObservableCollection<DnsNameViewModel> DnsNames { get; protected set; }

        /// <summary>
        /// Команда, которая вызывает окно редактирования выбранного в данный момент DNS-имени.
        /// </summary>
        public ICommandBase EditDnsNameCommand { get; protected set; }

        /// <summary>
        /// Команда, которая вызывает окно редактирования выбранного в данный момент IP-адреса.
        /// </summary>
        public ICommandBase EditIPAddressCommand { get; protected set; }

        /// <summary>
        /// Список модификаторов IP-адресов.
        /// </summary>
        [ContextDependentProperty]
        public ObservableCollection<CoordinatorIPAddressViewModel> IPAddresses { get; protected set; }

        /// <summary>
        /// Адрес Менеджера в ЗКГО.
        /// </summary>
        public string MftpAddress
        {
            get
            {
                // No backing field; the value lives in the DTO proxy, so reads always reflect the
                // DTO.
                return DtoProxy.MftpAddress;
            }

            set
            {
                DtoProxy.MftpAddress = value;
                Notify("MftpAddress");
            }
        }

        /// <summary>
        /// Команда, которая устанавливает принятый за адрес Менеджера в ЗКГО IP-адрес.
        /// </summary>
        public ICommandBase UseForMftpCommand { get; protected set; }

        /// <summary>
        /// Признак того, что адрес менеджера в ЗКГО установлен.
        /// </summary>
        public bool UseMftp
        {
            get
            {
                return DtoProxy.UseMftpAddress;
            }

            set
            {
                // The flag is stored in the DTO proxy next to the address it enables.
                DtoProxy.UseMftpAddress = value;
                Notify("UseMftp");
                // MftpAddress is re-announced because its error text from ValidateProperty depends
                // on UseMftp, so bindings re-read it and re-validate.
                Notify(() => MftpAddress);
            }
        }

        private NetworkNodeDto NetworkNode
        {
            // The as-cast yields null when the context value is not a NetworkNodeDto; the command
            // handlers use the result without a null check.
            get { return Context.Value as NetworkNodeDto; }
        }

        /// <summary>
        /// Проверка корректности ввода данных.
        /// </summary>
        /// <param name="columnName">Имя свойства.</param>
        /// <returns>Текст с описанием ошибок</returns>
        protected override string ValidateProperty(string columnName)
        {
            // Only MftpAddress is validated, and only while it is in use and editable; with
            // UseMftp false any text passes and null is returned.
            if (columnName == "MftpAddress" && UseMftp && !ReadOnly)
            {
                // Null or empty text fails here before IpAddressValidator is called.
                bool isValid = !string.IsNullOrEmpty(MftpAddress) && IpAddressValidator.Validate(MftpAddress);

                if (!isValid)
                {
                    return Resources.EnteredValueIsNotAValidIPAddress;
                }
            }

            return null;
        }

        /// <summary>
        /// Delete is enabled for one or more selected items, and disabled when the argument is not
        /// an IList.
        /// </summary>
        private bool CanExecuteDeleteDnsName(object arg)
        {
            var dnsNameViewModels = arg as IList;
            return dnsNameViewModels != null && dnsNameViewModels.Count > 0;
        }

        private bool CanExecuteDeleteIP(object arg)
        {
            var ipAddresses = arg as IList;
            return ipAddresses != null && ipAddresses.Count > 0;
        }

        /// <summary>
        /// Edit needs exactly one selected item because ExecuteEditDnsName reads args[0]; selecting
        /// two rows disables it.
        /// </summary>
        private bool CanExecuteEditDnsName(object arg)
        {
            var args = arg as IList;
            return args != null && args.Count == 1;
        }

        private bool CanExecuteEditIP(object o)
        {
            var args = o as IList;
            return args != null && args.Count == 1;
        }

        /// <summary>
        /// Exactly one row is required, matching ExecuteUseForMftp, which takes only the first
        /// matching item.
        /// </summary>
        private bool CanExecuteUseForMftp(object parameter)
        {
            var objs = parameter as IList;
            return objs != null && objs.Count == 1;
        }

        private void ExecuteAddDnsName(object obj)
        {
            // The new DTO is edited directly through the dialog's view model, so after OK it
            // already holds the entered value.
            var model = ModelsFactory.Create<DnsNameDto>();
            var viewModel = new DnsNameViewModel(model) { ViewModelTemplate = "DnsNameTemplate" };

            var vm = new DnsNameDialogViewModel
                         {
                             CanResize = false,
                             ShowMaximizeButton = false,
                             SizeToContent = SizeToContent.WidthAndHeight,
                             DialogTitle = Resources.DnsName,
                             OkCommand =
                             {
                                 CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any()
                             },

                             ContextView = viewModel,

                             UniquenessValidator = () => !IsDnsNamesListContainsEnteredValue(model)
                         };

            // Despite the variable's name, true means the user confirmed; false or null leaves the
            // node and the collections untouched.
            bool? cancel = AddDnsNameCommand.DialogService.ShowDialog(vm);
            if (cancel.GetValueOrDefault() && cancel != null)
            {
                NetworkNodeDto networkNode = NetworkNode;
                // The DTO list changes first and is persisted, then the view collection is
                // updated.
                networkNode.DnsNames.Add(model);
                service.ModifyObjects(new List<BaseDto> { networkNode });
                DnsNames.Add((DnsNameViewModel)vm.ContextView);
                // Sorting rebuilds DnsNames from networkNode.DnsNames, so the entry added just
                // above is replaced by a fresh view model for the same DTO.
                SortDnsNames();
                // A name is recorded only once, because the dirty check needs only its presence.
                if (!ChangedProperties.Contains("DnsNames"))
                {
                    ChangedProperties.Add("DnsNames");
                }

                Notify(() => DnsNames);
            }
        }

        private void ExecuteAddIP(object obj)
        {
            var ownIpAddressDto = ModelsFactory.Create<OwnIPAddressDto>();
            var vm = new OwnAddressDialogViewModel
                         {
                             DialogTitle = Resources.IpAddress3,
                             SizeToContent = SizeToContent.WidthAndHeight,
                             CanResize = false,
                             ShowMaximizeButton = false,
                             OwnAddressesInterceptValidator = () => !IsOwnAddressesListContainsEnteredValue(ownIpAddressDto, string.Empty)
                         };

            // The node is captured before the dialog opens and receives the new address only after
            // OK.
            NetworkNodeDto networkNode = NetworkNode;
            var viewModel = new CoordinatorIPAddressViewModel(ownIpAddressDto) { ViewModelTemplate = "CoordinatorIpAddressTemplate" };
            vm.OkCommand.CanExecuteDelegate = o => !viewModel.GetValidationErrors().Any();
            vm.ContextView = viewModel;

            bool? cancel = AddIPAddressCommand.DialogService.ShowDialog(vm);
            if (cancel.GetValueOrDefault() && cancel != null)
            {
                networkNode.IPAddresses.Add(ownIpAddressDto);
                service.ModifyObjects(new List<BaseDto> { networkNode });
                IPAddresses.Add(viewModel);
                SortAddresses();
                if (!ChangedProperties.Contains("IPAddresses"))
                {
                    ChangedProperties.Add("IPAddresses");
                }

                // IsDirty is raised because ChangedProperties has just gained "IPAddresses".
                Notify(() => IsDirty);
                Notify(() => IPAddresses);
            }
        }

        private bool ExecuteCheckIsDirty()
        {
            // Membership test against the field list: {"Name"} gives false, {"Name","IPAddresses"}
            // gives true, and an empty list gives false.
            return ChangedProperties.Any(s => dirtyCheckFields.Contains(s));
        }

        private void ExecuteDeleteDnsName(object obj)
        {
            // The selection is copied into an array before anything is removed, because removing
            // items from the bound collection may change the list passed in.
            var selectedModels = (obj as IList).OfType<DnsNameViewModel>().ToArray();
            NetworkNodeDto networkNode = NetworkNode;
            bool? result = CustomMessageBox.Show(Resources.RemoveSelectedDnsNames, Resources.RemovingConfirmation, MessageBoxButton.YesNo);

            // Only a Yes answer, which maps to true, removes anything.
            if (result.GetValueOrDefault() && result != null)
            {
                ObservableCollection<DnsNameViewModel> dnsNames = DnsNames;
                foreach (DnsNameViewModel selectedModel in selectedModels)
                {
                    // DTO entries are matched by Value, not by reference, so every entry with the
                    // same text is removed together.
                    networkNode.DnsNames.RemoveAll(dnsName => dnsName.Value == selectedModel.Value);
                    dnsNames.Remove(selectedModel);
                }

                service.ModifyObjects(new List<BaseDto> { networkNode });
                // The same instance is assigned back before the change notification below.
                DnsNames = dnsNames;
                Notify(() => DnsNames);
                if (!ChangedProperties.Contains("DnsNames"))
                {
                    ChangedProperties.Add("DnsNames");
                }
            }
        }

        private void ExecuteDeleteIP(object obj)
        {
            var selectedModels = (obj as IList).OfType<CoordinatorIPAddressViewModel>().ToArray();
            NetworkNodeDto networkNode = NetworkNode;
            bool? result = CustomMessageBox.Show(Resources.DeleteSelectedIPAddresses, Resources.RemovingConfirmation, MessageBoxButton.YesNo);

            if (result.GetValueOrDefault() && result != null)
            {
                // The view model and every DTO entry with the same Value are removed together.
                foreach (CoordinatorIPAddressViewModel selectedModel in selectedModels)
                {
                    IPAddresses.Remove(selectedModel);
                    networkNode.IPAddresses.RemoveAll(address => address.Value == selectedModel.Value);
                }

                service.ModifyObjects(new List<BaseDto> { networkNode });
                // The rebuild from the DTO makes the list show exactly what remains in
                // networkNode.IPAddresses, in comparer order.
                SortAddresses();
                Notify(() => IPAddresses);
                if (!ChangedProperties.Contains("IPAddresses"))
                {
                    ChangedProperties.Add("IPAddresses");
                }

                Notify(() => IsDirty);
            }
        }

        private void ExecuteEditDnsName(object obj)
        {
            IList args = obj as IList;

            var networkNode = NetworkNode;
            // The single item is guaranteed only by CanExecuteEditDnsName; with no IList argument,
            // args is null here.
            var model = args[0] as DnsNameViewModel;

            var vm = new DnsNameDialogViewModel
                         {
                             CanResize = false,
                             ShowMaximizeButton = false,
                             SizeToContent = SizeToContent.WidthAndHeight,
                             DialogTitle = Resources.DnsName
                         };

            var dnsName = model.Context.Value as DnsNameDto;
            // The dialog edits a detached copy, so Cancel leaves the original DNS name unchanged.
            var modelLocalCopy = new DnsNameDto { Value = dnsName.Value, ActionType = dnsName.ActionType, ChangeStamp = dnsName.ChangeStamp, Id = dnsName.Id };

            var viewModel = new DnsNameViewModel(ContextFactory.GetCopyContext(modelLocalCopy))
                                {
                                    ViewModelTemplate = "DnsNameTemplate"
                                };

            vm.ContextView = viewModel;

            // Duplicate check against every DNS name of the node, including the one being edited.
            vm.UniquenessValidator = () => !networkNode.DnsNames.Any(dnsName1 => dnsName1.Value == modelLocalCopy.Value);

            bool? result = EditDnsNameCommand.DialogService.ShowDialog(vm);
            if (result.GetValueOrDefault() && result != null)
            {
                string value = ((DnsNameViewModel)vm.ContextView).Value;
                // model.Value still holds the old text, because only the copy was edited, so it
                // locates the DTO entry to overwrite.
                networkNode.DnsNames.FirstOrDefault(dnsName1 => dnsName1.Value == model.Value).Value = value;
                service.ModifyObjects(new List<BaseDto> { networkNode });

                var collection = DnsNames;
                // The view model is updated in place the same way, and the list is not re-sorted.
                collection.FirstOrDefault(dnsName1 => dnsName1.Value == model.Value).Value = value;
                DnsNames = collection;
                if (!ChangedProperties.Contains("DnsNames"))
                {
                    ChangedProperties.Add("DnsNames");
                }

                Notify(() => DnsNames);
            }
        }

        private void ExecuteEditIP(object o)
        {
            var args = o as IList;

            var networkNode = NetworkNode;
            var model = args[0] as CoordinatorIPAddressViewModel;

            var vm = new OwnAddressDialogViewModel
                         {
                             SizeToContent = SizeToContent.WidthAndHeight,
                             CanResize = false,
                             ShowMaximizeButton = false,
                             DialogTitle = Resources.IpAddress3
                         };

            var ownIpAddressDto = model.Context.Value as OwnIPAddressDto;

            // Only Value is copied, so the dialog cannot change other fields of the stored
            // address.
            var copyDto = new OwnIPAddressDto { Value = ownIpAddressDto.Value };
            var viewModel = new CoordinatorIPAddressViewModel(ContextFactory.GetCopyContext(copyDto))
                                {
                                    ViewModelTemplate = "CoordinatorIpAddressTemplate"
                                };

            vm.ContextView = viewModel;

            vm.OwnAddressesInterceptValidator = () => !IsOwnAddressesListContainsEnteredValue(copyDto, ownIpAddressDto.Value);

            vm.OkCommand.CanExecuteDelegate = ob => !viewModel.GetValidationErrors().Any();
            bool? result = EditIPAddressCommand.DialogService.ShowDialog(vm);
            if (result.GetValueOrDefault() && result != null)
            {
                string value = ((CoordinatorIPAddressViewModel)vm.ContextView).Value;
                // Located by the old value before it is replaced, mirroring ExecuteEditDnsName.
                networkNode.IPAddresses.FirstOrDefault(address => address.Value == model.Value).Value = value;
                service.ModifyObjects(new List<BaseDto> { networkNode });

                var collection = IPAddresses;
                collection.FirstOrDefault(address => address.Value == model.Value).Value = value;
                // Unlike the DNS edit, this path raises IsDirty but no IPAddresses change
                // notification.
                IPAddresses = collection;
                if (!ChangedProperties.Contains("IPAddresses"))
                {
                    ChangedProperties.Add("IPAddresses");
                }

                Notify(() => IsDirty);
            }
        }

        private void ExecuteUseForMftp(object parameter)
        {
            // Takes the first address view model in the selection; CanExecuteUseForMftp allows
            // exactly one item.
            var ownIpAddressViewModel = (parameter as IList).OfType<CoordinatorIPAddressViewModel>().FirstOrDefault();
            var ownIpAddressDto = ownIpAddressViewModel.Context.Value as OwnIPAddressDto;

            // Nothing changes when the context value is not an OwnIPAddressDto.
            if (ownIpAddressDto == null)
            {
                return;
            }

            // The address is set before the flag; the UseMftp setter then re-announces MftpAddress
            // so it is validated as in use.
            MftpAddress = ownIpAddressDto.Value;
            UseMftp = true;
        }

        private void InitCommands()
        {
            // The add commands have no CanExecuteDelegate and need no selection; each edit, delete
            // and use command gets its selection check.
            AddIPAddressCommand = new DelegateCommand { ExecuteDelegate = ExecuteAddIP };
            EditIPAddressCommand = new DelegateCommand { ExecuteDelegate = ExecuteEditIP, CanExecuteDelegate = CanExecuteEditIP };
            DeleteIPAddressCommand = new DelegateCommand { ExecuteDelegate = ExecuteDeleteIP, CanExecuteDelegate = CanExecuteDeleteIP };
            AddDnsNameCommand = new DelegateCommand { ExecuteDelegate = ExecuteAddDnsName };
            EditDnsNameCommand = new DelegateCommand { ExecuteDelegate = ExecuteEditDnsName, CanExecuteDelegate = CanExecuteEditDnsName };
            DeleteDnsNameCommand = new DelegateCommand { ExecuteDelegate = ExecuteDeleteDnsName, CanExecuteDelegate = CanExecuteDeleteDnsName };
            UseForMftpCommand = new DelegateCommand { ExecuteDelegate = ExecuteUseForMftp, CanExecuteDelegate = CanExecuteUseForMftp };
        }

        private void InitializeDnsNames()
        {
            var networkNode = NetworkNode;
            // One view model per DTO, in DTO order; earlier view model instances are discarded.
            DnsNames = new ObservableCollection<DnsNameViewModel>(from dnsName in networkNode.DnsNames
                                                                  select new DnsNameViewModel(dnsName));
        }

        private void InitilizeAddresses()
        {
            NetworkNodeDto networkNode = NetworkNode;
            var dtoAdresses = networkNode.IPAddresses;
            var ipAddresses = new ObservableCollection<CoordinatorIPAddressViewModel>();
            foreach (OwnIPAddressDto address in dtoAdresses)
            {
                // Each address is wrapped directly, so later edits through these view models reach
                // the node's DTOs.
                ipAddresses.Add(new CoordinatorIPAddressViewModel(address));
            }

            IPAddresses = ipAddresses;
        }

        private bool IsDnsNamesListContainsEnteredValue(DnsNameDto model)
        {
            // A match on either Id or Value counts; on a match the list is rebuilt from the DTO
            // before checking again.
            if (DnsNames.Any(dnsName => dnsName.Context.Value.Id == model.Id || dnsName.Value == model.Value))
            {
                InitializeDnsNames();
            }

            // The result of the second check is returned, so a match that only existed in the
            // stale view collection does not block the value.
            return DnsNames.Any(dnsName => dnsName.Context.Value.Id == model.Id || dnsName.Value == model.Value);
        }

        private bool IsOwnAddressesListContainsEnteredValue(OwnIPAddressDto model, string originalIpAdress)
        {
            // A value equal to originalIpAdress is never a duplicate, which keeps the edited
            // address's own value acceptable.
            if (IPAddresses.Any(address => address.Value == model.Value && model.Value != originalIpAdress))
            {
                InitilizeAddresses();
            }

            // As for DNS names, this recheck after the rebuild decides the result.
            return IPAddresses.Any(address => address.Value == model.Value && model.Value != originalIpAdress);
        }

        private void SortAddresses()
        {
            InitilizeAddresses();
            // IpAddressComparer sets the order of the addresses instead of plain string order.
            var orderBy = IPAddresses.OrderBy(model => model.Value, new IpAddressComparer());
            IPAddresses = new ObservableCollection<CoordinatorIPAddressViewModel>(orderBy);
        }

        private void SortDnsNames()
        {
            InitializeDnsNames();
            // DNS names use the default string comparer.
            DnsNames = new ObservableCollection<DnsNameViewModel>(DnsNames.OrderBy(dnsName => dnsName.Value));
        }
    }
}
