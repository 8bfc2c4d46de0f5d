namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Globalization;
    using Attributes;
    using Contracts;
    using ModelContracts;
    using Contracts.Dto;
    using Properties;
    using Core.Extensions;

    /// <summary>
    /// Объект представляет собой модель представления сервера DNS или WINS, а также группы координатора с DNS/WINS туннелями для отображения в список.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.DnsServer)]
    [DefaultViewForType(ModelType = DomainModel.WinsServer)]
    [DefaultViewForType(ModelType = DomainModel.DnsWinsServer)]
    public class DnsWinsServerViewModel : ItemInListViewModel
    {
        /// <summary>
        /// Название колонки <see cref="DnsSegmentName"/>.
        /// </summary>
        public static readonly string DnsSegmentColumnName;

        /// <summary>
        /// Инициализирует статические члены класса <see cref="DnsWinsServerViewModel"/>.
        /// </summary>
        static DnsWinsServerViewModel()
        {
            // The column name is taken from the property expression, so renaming the property
            // keeps the constant in step.
            DnsSegmentColumnName = NameOf<DnsWinsServerViewModel>.Property(x => x.DnsSegmentName);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServerViewModel"/>.
        /// </summary>
        /// <param name="dnsWinsServerDto">
        /// Объект DTO сервера DNS/WINS.
        /// </param>
        public DnsWinsServerViewModel(DnsWinsServerDto dnsWinsServerDto)
            : base(dnsWinsServerDto)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServerViewModel"/>.
        /// </summary>
        /// <param name="context">
        /// Контекст модели представления.
        /// </param>
        public DnsWinsServerViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServerViewModel"/>.
        /// </summary>
        /// <param name="dnsWinsServerDto">
        /// Объект DTO сервера DNS/WINS.
        /// </param>
        /// <param name="isGroupingCoordinator">
        /// Не используется.
        /// </param>
        public DnsWinsServerViewModel(DnsWinsServerDto dnsWinsServerDto, bool isGroupingCoordinator)
            : this(dnsWinsServerDto)
        {
        }
        
        /// <summary>
        /// Название сегмента сети, в котором находится сервер.
        /// </summary>
        [Column("Segment", DisplayIndex = 10, CanChangeVisibility = false)]
        public string DnsSegmentName
        {
            // Address rows have no segment, so they show an empty cell.
            get { return this.IsNetworkNode ? DnsWinsServerDto.DnsSegmentName : string.Empty; }
        }

        /// <summary>
        /// Возвращает или задает объект DTO сервера DNS/WINS.
        /// </summary>
        /// <returns>
        /// Объект DTO сервера DNS/WINS.
        /// </returns>
        public Lantevan.WinNcc.Contracts.Dto.DnsWinsServerDto DnsWinsServerDto
        { 
            get { return Context.Value as DnsWinsServerDto; }
        }

        /// <summary>
        /// Техническое название сервера DNS/WINS. Если сервер является координатором с туннелем.
        /// </summary>
        [Column("name", DisplayIndex = 1, CanChangeVisibility = false, TemplateName = "dnsWinsNameColumn2")]
        public string DnsWinsServerName
        {
            get
            {
                if (this.IsGroupingCoordinator)
                {
                    // Grouping rows show the tunnel label built around the coordinator name.
                    return string.Format(CultureInfo.CurrentCulture, Resources.TunnelsOn, this.DnsWinsServerDto.Name);
                }

                // A row with an address shows that address, and otherwise the node name.
                return string.IsNullOrWhiteSpace(this.DnsWinsServerDto.Address) ? this.DnsWinsServerDto.Name : this.DnsWinsServerDto.Address;
            }
        }
        
        /// <summary>
        /// Доменная модель данного объекта.
        /// </summary>
        public DomainModel DomainModel 
        {
            get { return this.DnsWinsServerDto.Type; }
        }

        /// <summary>
        /// Уникальный адрес сетевого узла, имеющего сервер DNS/WINS, на сетевом уровне.
        /// Формат записи: [номер сегмента VipNet] [идентификатор узла в VipNet сети].
        /// </summary>
        [Column("Identifier", DisplayIndex = 20, IsVisible = false)]
        public string InnerNetworkId
        {
            get
            {
                // Both numbers are written as four-digit hex; for example 26 and 255 give "001A
                // 00FF".
                return this.IsNetworkNode
                               ? string.Format(
                                   "{0:X4} {1:X4}",
                                   this.DnsWinsServerDto.NetworkNumber,
                                   this.DnsWinsServerDto.NetworkNodeInnerId)
                               : string.Empty;
            }
        }

        /// <summary>
        /// Значение, указывающее, содержит ли объект имя сервера DNS/WINS. Если в Name указано ip-адрес.
        /// </summary>
        public bool IsAddress
        {
            get
            {
                // Grouping rows never count as addresses, even when Address is filled.
                return this.IsGroupingCoordinator ? false : !string.IsNullOrWhiteSpace(this.DnsWinsServerDto.Address);
            }
        }

        /// <summary>
        /// Значение, указывающее, содержит ли объект информацию о шлюзе. Не применимо для NCC.
        /// </summary>
        public bool IsGateway
        {
            get { return false; }
        }

        /// <summary>
        /// Значение, указывающее, содержит ли объект информацию о группе координатора с сервером DNS/WINS.
        /// </summary>
        public bool IsGroupingCoordinator
        {
            get { return this.DnsWinsServerDto.IsGroupingCoordinator; }
        }

        /// <summary>
        /// Значение, указывающее, содержит ли объект информацию о сетевом узле.
        /// </summary>
        public bool IsNetworkNode
        {
            // Any row without an address counts as a node, grouping rows included.
            get { return string.IsNullOrWhiteSpace(this.DnsWinsServerDto.Address); }
        }

        /// <summary>
        /// Название сетевого проекта, содержащего узел c сервером DNS/WINS.
        /// </summary>
        [Column("Network", DisplayIndex = 2, CanChangeVisibility = false)]
        public string NetworkName
        {
            get { return this.IsNetworkNode ? this.DnsWinsServerDto.NetworkName : string.Empty; }
        }

        /// <summary>
        /// Уникальный идентификатор сетевого узла, имеющего сервер DNS/WINS.
        /// </summary>
        /// <returns>
        /// Уникальный идентификатор сетевого узла, имеющего сервер DNS/WINS.
        /// </returns>
        public int NetworkNodeId
        {
            get { return this.DnsWinsServerDto.NetworkNodeId; }
        }

        /// <summary>
        /// Номер сегмента сети, в котором находится сервер DNS или WINS.
        /// </summary>
        [Column("NetworkNumber2", DisplayIndex = 30, IsVisible = false)]
        public string Number
        {
            get { return this.IsNetworkNode ? this.DnsWinsServerDto.NetworkNumber.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        /// <summary>
        /// Значение, указывающее, содержится ли объект в Менеджере сетей и узлов VipNet.
        /// </summary>
        public bool RegisteredInNcc
        {
            get { return false; }
        }

        /// <summary>
        /// Возвращает значение, определяющее, является ли текущий объект записью IP-адреса (а не информации о сетевом узле).
        /// </summary>
        /// <returns>true - если это запись IP-адреса, false - в противном случае.</returns>
        public bool IsAddressElement()
        {
            // This is true only for rows that are neither grouping rows nor nodes, which means
            // plain address entries.
            return !this.IsGroupingCoordinator && !this.IsNetworkNode;
        }
    }
}
