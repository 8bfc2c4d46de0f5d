using System;
using System.Globalization;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.UICommon.Attributes;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Вьюмодель сервера (с подключением).
	/// </summary>
	public class TerminalServerSettingsInListViewModel : BaseViewModel<TerminalServerSettings>
	{
		#region .ctor

		/// <summary>
		/// Инициализация нового экземпляра класса <see cref="TerminalServerSettingsInListViewModel"/>.
		/// </summary>
		/// <param name="settings">Настроки сервера.</param>
		public TerminalServerSettingsInListViewModel(TerminalServerSettings settings) : base(new ModelContextBase<TerminalServerSettings>(settings))
		{
			// Only node-type addresses carry a node reference to resolve. IP and DNS entries leave
			// the node details empty.
			if (settings.AddressType == "id")
			{
				FillNodeInformation();
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Понятие по умолчанию для отображения в списке серверов (вместо on).
		/// </summary>
		[Column("Default", IsVisible = true, DisplayIndex = 3, CanChangeVisibility = false)]
		public string DefaultServerSettings
		{
			get
			{
				return Context.Value.IsDefaultServer == "on" ? Properties.Resources.Yes : string.Empty;
			}
			set
			{

			}
		}

		/// <summary>
		/// Значение флага, описывающего то, что родительский узел является корневым шлюзом. Но теперь этот флаг является рудиментом, т.к. он содержит информацию о том,
		/// что узел является корневым шлюзом или проксирующим шлюзом.
		/// </summary>
		public bool IsGateway
		{
			get;
			set;
		}
		
		/// <summary>
		/// Значение флага, описывающего то, что родительский узел является ЦУСом.
		/// </summary>
		public bool IsNcc
		{
			get;
			set;
		}
		
		/// <summary>
		/// Название родительского узла.
		/// </summary>
		public string NodeName
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Тип родительского узла.
		/// </summary>
		public DomainModel? NodeType
		{
			get;
			private set;
		}

		/// <summary>
		/// Протокольный ключ (RDP, ICA).
		/// </summary>
		[Column("Protocol", IsVisible = true, DisplayIndex = 2, CanChangeVisibility = false)]
		public string Protocol
		{
			get
			{
				return Context.Value.Protocol;
			}
			set
			{

			}
		}
		
		/// <summary>
		/// Cервер с подключением.
		/// </summary>
		[Column("Server", IsVisible = true, DisplayIndex = 1, TemplateName = "TerminalAddressTemplate", CanChangeVisibility = false)]
		public string Server
		{
			get
			{
				// Stripping "0x" shows node addresses as bare hex. IP and DNS text normally has no
				// "0x" and passes through unchanged.
				return Context.Value.Address.Replace("0x", string.Empty);
			}
			set
			{

			}
		}
		#endregion

		#region Private methods

		private void FillNodeInformation()
		{
			int address;
			// Uses the same layout as the settings view: the network number is in bits 16 to 31
			// and the inner identifier in the low 16 bits. For example, "0x00120034" gives network
			// 0x12 and identifier 0x34.
			if (int.TryParse(Context.Value.Address.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out address))
			{
				QueryObject query = new QueryObject(DomainModel.NetworkNode, false);
				query.Filters["InnerNetworkIdentifier"] = address & ((1 << 16) - 1);
				query.Filters["NetworkNumber"] = (int)((address & (((long)1 << 32) - ((long)1 << 16))) >> 16);

				Contracts.Dto.NetworkNodeDto node = ViewModel.service.GetEntityObjectsByQuery(query).OfType<Contracts.Dto.NetworkNodeDto>().FirstOrDefault();
				if (node != null)
				{
					NodeName = node.Name;
					NodeType = node.DomainType;

					// Any coordinator supplies the gateway flag here, and the flag is true for
					// both root and proxy gateways.
					if (node is Contracts.Dto.CoordinatorDto)
					{
						IsGateway = (node as Contracts.Dto.CoordinatorDto).IsGateway;
					}

					if (node is Contracts.Dto.WorkstationDto)
					{
						int? nccId = ViewModel.service.GetOwnNetwork().NccId;
						IsNcc = nccId.HasValue && nccId.Value == node.Id;
					}
				}
			}

			// Notifies even when parsing or the lookup fails, so bound cells refresh with empty
			// values. IsNcc is not notified.
			Notify(() => NodeName);
			Notify(() => NodeType);
			Notify(() => IsGateway);
		}

		#endregion
	}
}
