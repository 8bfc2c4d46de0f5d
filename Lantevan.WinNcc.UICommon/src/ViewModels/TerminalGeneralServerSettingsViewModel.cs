/*
 * Edits one terminal server's connection settings. Every read and write goes through
 * SettingsDelegate, which is called again each time instead of being cached, so the view model
 * always works on whatever settings object the delegate currently returns. The IP, DNS and node
 * address modes are exclusive flags: setting one to true clears the other two, writes AddressType
 * and raises change notifications for the dependent properties. In node mode the address is "0x"
 * followed by the network number and the node's inner identifier in hex. The constructor decodes
 * that address to look the node up, and ChooseNodeCommand encodes it from the node picked in a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	public class TerminalGeneralServerSettingsViewModel : BaseViewModel<TerminalServerSettings>, IDataErrorInfo
	{
		#region Fields
		/// <summary>
		/// SelectedProtocol only accepts values from this list, and the view binds to it through
		/// Protocols.
		/// </summary>
		private readonly IEnumerable<string> protocols = new[]
		{"rdp", "ica", "http", "https", "ibs-vdi"};

		private bool isGateway;
		private bool isNcc;
		private DomainModel? networkNodeType;
		private string selectedNetworkNode;
		private string selectedProtocol;
		private bool useDefaultPort;
		private bool useDns;
		private bool useIp;
		private bool useNode;
		#endregion

		#region .ctor

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="TerminalGeneralServerSettingsViewModel"/>.
		/// </summary>
		/// <param name="settingsDelegate">Метод для получения настроек сервера.</param>
		/// <param name="networkNodeId">Id объекта, к которому принадлежит выделенный сервер.</param>
		public TerminalGeneralServerSettingsViewModel(Func<TerminalServerSettings> settingsDelegate,
			int networkNodeId) : base(new ModelContextBase<TerminalServerSettings>(null))
		{
			// Can run only while UseNode is true. It opens a single-selection network node picker
			// and, on OK, rewrites the address and the node display properties from the chosen
			// node.
			ChooseNodeCommand = new DelegateCommand {CanExecuteDelegate = o => UseNode, ExecuteDelegate = param =>
			{
				// An id of 0 gives a copy context built from null; any other id gives the context
				// of that node.
				IModelContext<BaseDto> context = networkNodeId == 0
					? ContextFactory.GetCopyContext(null)
					: ContextFactory.GetContext(networkNodeId, DomainModel.NetworkNode);

				ChooseObjectsViewModel<NetworkNodeDto, QueryObject> view = new ChooseObjectsViewModel<NetworkNodeDto, QueryObject>(context)
				{
					OperationDescription = Properties.Resources.ChooseNetworkNode,
					ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
				};
				view.QueryOfDefaultDataLoader = new QueryObject(DomainModel.NetworkNode, false);
				view.Refresh();

				view.SelectionMode = DataGridSelectionMode.Single;
				view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;

				DialogPageViewModel viewModel = new DialogPageViewModel {ContextView = view};
				viewModel.OkCommand.Name = Properties.Resources.Choose;
				viewModel.StatusView = view.StatusView;
				// OK stays disabled until a row is selected, and Return or a double-click invoke
				// the same OK command.
				viewModel.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;
				view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), viewModel.OkCommand));
				view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), viewModel.OkCommand));
				
				IDialogService dialogService = ModelsFactory.Container.Resolve<IDialogService>();

				// ReSharper disable PossibleNullReferenceException - На этом этапе это невозможно.
				if (dialogService.ShowDialog(viewModel).GetValueOrDefault())
				{
					NetworkNodeInListViewModelBase selectedNode = view.SelectedItem as NetworkNodeInListViewModelBase;
					if (selectedNode != null)
					{
						NetworkNodeDto node = selectedNode.Context.Value as NetworkNodeDto;
						if (node != null)
						{
							long networkNumber = DosNccFieldParser.GetNetworkNumberByInnerNetworkId(node.NetworkAddress);
							TerminalServerSettings settings = settingsDelegate();
							// Each part is padded to at least four hex digits. For example,
							// network number 418 (0x1A2) and inner identifier 21 (0x15) give
							// "0x01A20015". This writes the settings object directly, so no
							// "Address" notification is raised here.
							settings.Address = string.Format("0x{0:X4}{1:X4}", networkNumber, node.InnerNetworkIdentifier);

							SetNodeProperties(node);
						}
					}
				}
				// ReSharper restore PossibleNullReferenceException
			}};

			ViewModelTemplate = "TerminalServerGeneralProperties";
			Name = Properties.Resources.Server;
			SettingsDelegate = settingsDelegate;
			// Assigned to the field directly, so a non-blank stored protocol is kept as it is. A
			// blank one is replaced below through the setter, which also writes "rdp" back to the
			// settings.
			selectedProtocol = SettingsDelegate().Protocol;

			// The UseDefaultPort setter sets Port to null when this is true, so a whitespace-only
			// port is stored as null.
			UseDefaultPort = string.IsNullOrWhiteSpace(SettingsDelegate().Port);

			if (string.IsNullOrWhiteSpace(selectedProtocol))
			{
				SelectedProtocol = "rdp";
			}

			// An AddressType that matches no case, including null, leaves all three flags false,
			// and the check below then falls back to IP mode.
			switch (SettingsDelegate().AddressType)
			{
				case "ip":
					UseIP = true;
					break;
				case "dns":
					UseDNS = true;
					break;
				case "id":
					int address;
					// Substring(2) skips the two-character "0x" prefix before the rest is parsed
					// as hex. If parsing fails, no lookup is made, but node mode is still switched
					// on.
					if (int.TryParse(SettingsDelegate().Address.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
					{
						QueryObject query = new QueryObject(DomainModel.NetworkNode, false);
						query.Filters["InnerNetworkIdentifier"] = address & ((1 << 16) - 1);
						// The low 16 bits are the inner identifier and bits 16 to 31 are the
						// network number, so both stay in 0 to 65535. For example, 0x01A20015
						// gives identifier 0x15 and network 0x1A2.
						query.Filters["NetworkNumber"] = (int)((address & (((long)1 << 32) - ((long)1 << 16))) >> 16);

						// If no node matches, null is passed and the node name shows the "node
						// deleted" text.
						NetworkNodeDto node = ViewModel.service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();
						SetNodeProperties(node);
					}

					// Set after SetNodeProperties. The UseNode setter does not clear node
					// properties, so the loaded name and type survive, and its notifications
					// refresh the getters gated on UseNode.
					UseNode = true;
					break;
			}

			if (!UseDNS && !UseIP && !UseNode)
			{
				UseIP = true;
			}
		}

		#endregion

		#region Implementation of IDataErrorInfo

		/// <summary>
		/// Error message
		/// </summary>
		public string Error
		{
			get;
			private set;
		}

		/// <summary>
		/// Password and UrlPath are validated by the settings object's own indexer. For the address
		/// fields, the column and its mode flag share one check: when that mode is inactive the
		/// result is null, a blank value gives a fixed message, and otherwise the settings'
		/// "Address" validation is returned.
		/// </summary>
		public override string this[string columnName]
		{
			get
			{
				if (columnName == "Password" || columnName == "UrlPath")
				{
					return SettingsDelegate()[columnName];
				}

				if (columnName == "DNSName" || columnName == "UseDNS")
				{
					if (UseDNS)
					{
						if (string.IsNullOrWhiteSpace(DNSName))
						{
							return UICommon.Properties.Resources.DnsIsNotSet;
						}

						return SettingsDelegate()["Address"];
					}
				}

				if (columnName == "IPAddress" || columnName == "UseIP")
				{
					if (UseIP)
					{
						if (string.IsNullOrWhiteSpace(IPAddress))
						{
							return UICommon.Properties.Resources.IPAddressIsNotSet;
						}

						return SettingsDelegate()["Address"];
					}
				}

				if (columnName == "SelectedNodeName" || columnName == "UseNode")
				{
					if (UseNode)
					{
						// Both a name and a type are needed. After SetNodeProperties(null) the
						// name may hold the "deleted" text while the type is null, so this error
						// is still reported.
						if (string.IsNullOrWhiteSpace(SelectedNodeName) || !NetworkNodeType.HasValue)
						{
							return UICommon.Properties.Resources.NodeIsNotSelected;
						}

						return SettingsDelegate()["Address"];
					}
				}

				return null;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Адрес сервера.
		/// </summary>
		public string Address
		{
			get { return SettingsDelegate().Address; }
			set
			{
				SettingsDelegate().Address = value;
				Notify("Address");
			}
		}

		/// <summary>
		/// Команда, отвечающая за выбор узла из базы данных.
		/// </summary>
		public DelegateCommand ChooseNodeCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// DNS-имя созданного сервера.
		/// </summary>
		public string DNSName
		{
			// DNSName, IPAddress and NodeName all share Settings.Address, and each getter shows it
			// only when AddressType matches its mode.
			get { return SettingsDelegate().AddressType == "dns" ? SettingsDelegate().Address : null; }
			set
			{
				SettingsDelegate().Address = value;
				Notify("DNSName");
			}
		}

		/// <summary>
		/// Домен созданного сервера.
		/// </summary>
		public string Domain
		{
			get { return SettingsDelegate().Domain; }
			set
			{
				SettingsDelegate().Domain = value;
				Notify("Domain");
			}
		}

		/// <summary>
		/// IP-адрес созданного сервера.
		/// </summary>
		public string IPAddress
		{
			get { return SettingsDelegate().AddressType == "ip" ? SettingsDelegate().Address : null; }
			set
			{
				SettingsDelegate().Address = value;
				Notify("IPAddress");
			}
		}

		/// <summary>
		/// Флаг шлюза.
		/// </summary>
		public bool IsGateway
		{
			get { return isGateway; }
			private set
			{
				isGateway = value;
				Notify("IsGateway");
			}
		}

		/// <summary>
		/// Флаг ЦУСа.
		/// </summary>
		public bool IsNcc
		{
			get { return isNcc; }
			private set
			{
				isNcc = value;
				Notify("IsNcc");
			}
		}

		/// <summary>
		/// Названия типа выбранного узла.
		/// </summary>
		public DomainModel? NetworkNodeType
		{
			// Returns null outside node mode even when a type is stored, which makes the node
			// check in the indexer fail.
			get { return UseNode ? networkNodeType : null; }
			set
			{
				networkNodeType = value;

				Notify("NetworkNodeType");
			}
		}

		/// <summary>
		/// Имя узла созданного сервера.
		/// </summary>
		public string NodeName
		{
			get { return SettingsDelegate().AddressType == "id" ? SettingsDelegate().Address : null; }
			set
			{
				SettingsDelegate().Address = value;
				Notify("NodeName");
			}
		}

		/// <summary>
		/// Пароль созданного сервера.
		/// </summary>
		public string Password
		{
			get { return SettingsDelegate().Password; }
			set
			{
				SettingsDelegate().Password = value;
				Notify("Password");
			}
		}

		/// <summary>
		/// Создаваемый порт.
		/// </summary>
		public string Port
		{
			get
			{
				return SettingsDelegate().Port;
			}
			set
			{
				SettingsDelegate().Port = value;
				Notify("Port");
			}
		}

		/// <summary>
		/// Перечень протоколов.
		/// </summary>
		public IEnumerable<string> Protocols
		{
			get
			{
				return protocols;
			}
		}

		/// <summary>
		/// Имя выбранного узла.
		/// </summary>
		public string SelectedNodeName
		{
			get
			{
				return UseNode ? selectedNetworkNode : null;
			}
			set
			{
				selectedNetworkNode = value;
				Notify("SelectedNodeName");
			}
		}

		/// <summary>
		/// Выбранный протокол.
		/// </summary>
		public string SelectedProtocol
		{
			get
			{
				return selectedProtocol;
			}
			set
			{
				// Blank or unknown values are ignored silently, with no notification.
				if (!string.IsNullOrWhiteSpace(value) && protocols.Contains(value))
				{
					selectedProtocol = value;
					SettingsDelegate().Protocol = value;
					Notify("SelectedProtocol");
				}
			}
		}

		/// <summary>
		/// Метод для получения настроек.
		/// </summary>
		public Func<TerminalServerSettings> SettingsDelegate
		{
			get;
			private set;
		}

		/// <summary>
		/// Путь URL.
		/// </summary>
		public string UrlPath
		{
			get { return SettingsDelegate().UrlPath; }
			// Unlike the other pass-through properties, this setter and the UserName setter raise
			// no notification.
			set { SettingsDelegate().UrlPath = value; }
		}

		/// <summary>
		/// Флаг, показывающий необходимость создания DNS-варианта подключения сервера.
		/// </summary>
		public bool UseDNS
		{
			get { return useDns; }
			set
			{
				// Setting the flag to false only stores it. The UseIP and UseNode calls below pass
				// false, so they just clear their fields and do not recurse. Passing false to
				// SetNodeProperties clears the node name to null rather than showing the "deleted"
				// text.
				useDns = value;

				if (value)
				{
					UseIP = false;
					UseNode = false;
					SetNodeProperties(null, false);

					SettingsDelegate().AddressType = "dns";
					Notify("UseDNS");
					Notify(() => IPAddress);
					Notify(() => DNSName);
					Notify(() => SelectedNodeName);
					Notify(() => NetworkNodeType);
				}
			}
		}

		/// <summary>
		/// Флаг, показывающий необходимость использовать порт по умолчанию.
		/// </summary>
		public bool UseDefaultPort
		{
			get
			{
				return useDefaultPort;
			}
			set
			{
				useDefaultPort = value;
				if (useDefaultPort)
				{
					// Goes through the Port setter, so the settings are updated and "Port" is
					// notified.
					Port = null;
				}

				Notify("UseDefaultPort");
			}
		}

		/// <summary>
		/// Флаг, показывающий необходимость создания IP-варианта подключения сервера.
		/// </summary>
		public bool UseIP
		{
			get { return useIp; }
			set
			{
				useIp = value;

				if (value)
				{
					UseNode = false;
					UseDNS = false;
					SetNodeProperties(null, false);

					SettingsDelegate().AddressType = "ip";
					Notify("UseIP");
					Notify(() => IPAddress);
					Notify(() => SelectedNodeName);
					Notify(() => DNSName);
					Notify(() => NetworkNodeType);
				}
			}
		}

		/// <summary>
		/// Флаг, показывающий необходимость создания варианта подключения сервера через выбираемый узел из базы данных.
		/// </summary>
		public bool UseNode
		{
			get { return useNode; }
			set
			{
				useNode = value;

				if (value)
				{
					// Unlike UseIP and UseDNS, this setter does not reset node properties, so a
					// previously chosen node stays displayed when node mode is selected again.
					SettingsDelegate().AddressType = "id";
					UseIP = false;
					UseDNS = false;

					Notify("UseNode");
					Notify(() => SelectedNodeName);
					Notify(() => IPAddress);
					Notify(() => NetworkNodeType);
					Notify(() => DNSName);
				}
			}
		}

		/// <summary>
		/// Имя пользователя для подключения к созданному серверу.
		/// </summary>
		public string UserName
		{
			get { return SettingsDelegate().UserName; }
			set { SettingsDelegate().UserName = value; }
		}

		#endregion

		#region Private methods

		/// <summary>
		/// With a null node, the type is always cleared and the name becomes the "deleted" text or
		/// null depending on nodeWasNotFound. With a real node, the flags are derived from its
		/// type.
		/// </summary>
		private void SetNodeProperties(NetworkNodeDto node, bool nodeWasNotFound = true)
		{
			if (node == null)
			{
				// Установка для свойств узла значений по умолчанию для того, чтобы нельзя было создать корректную насстройку варианта подключения.
				NetworkNodeType = null;
				SelectedNodeName = nodeWasNotFound ? UICommon.Properties.Resources.NodeIsDeleted : null;
				IsGateway = false;
				IsNcc = false;
			}
			else
			{
				// Gateway and NCC flags are cleared first and set only for the matching node type,
				// so a node of another type does not keep the previous node's values.
				IsGateway = false;
				IsNcc = false;

				if (node.DomainType == DomainModel.Coordinator)
				{
					// A Coordinator domain type is expected to come with a CoordinatorDto
					// instance.
					IsGateway = (node as CoordinatorDto).IsGateway;
				}

				if (node.DomainType == DomainModel.Workstation)
				{
					int? nccId = ViewModel.service.GetOwnNetwork().NccId;
					// A workstation counts as NCC only when its Id equals the own network's NccId,
					// and a null NccId gives false.
					IsNcc = nccId.HasValue && nccId.Value == node.Id;
				}

				// Данные изменения нужно произвести, чтобы вызвать обработчики на изменение данных свойств.
				NetworkNodeType = node.DomainType;
				SelectedNodeName = node.Name;
				// Notifying UseNode makes bindings on that column re-query the indexer, so the
				// node error clears once a valid node is set.
				Notify(() => UseNode);
			}
		}

		#endregion
	}
}
