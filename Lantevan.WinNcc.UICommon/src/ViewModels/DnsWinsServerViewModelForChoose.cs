namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Globalization;
    using Lantevan.WinNcc.UICommon.Attributes;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.ModelContracts;
    using Lantevan.WinNcc.ModelContracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Dto;
    using Properties;
    using Core.Extensions;

    /// <summary>
    /// Модель отображения сервера DNS/WINS
    /// </summary>
    public class DnsWinsServerViewModelForChoose : ItemInListViewModel
    {
        /// <summary>
        /// Название колонки <see cref="DnsSegmentName"/>.
        /// </summary>
        public static readonly string DnsSegmentColumnName;

        /// <summary>
        /// Инициализирует статические члены класса <see cref="DnsWinsServerViewModelForChoose"/>.
        /// </summary>
        static DnsWinsServerViewModelForChoose()
        {
            // The name is taken from the DnsWinsServerViewModel property, which has the same name,
            // so the constant equals the one in that class.
            DnsSegmentColumnName = NameOf<DnsWinsServerViewModel>.Property(x => x.DnsSegmentName);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServerViewModelForChoose"/>.
        /// </summary>
        /// <param name="dnsWinsServerDto">
        /// Объект DTO сервера DNS/WINS.
        /// </param>
        public DnsWinsServerViewModelForChoose(DnsWinsServerDto dnsWinsServerDto)
            : base(dnsWinsServerDto)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServerViewModelForChoose"/>.
        /// </summary>
        /// <param name="context">
        /// Контекст модели представления.
        /// </param>
        public DnsWinsServerViewModelForChoose(IModelContext<BaseDto> context)
            : base(context)
        {
        }

        /// <summary>
        /// Возвращает или задает объект DTO сервера DNS/WINS.
        /// </summary>
        /// <returns>
        /// Объект DTO сервера DNS/WINS.
        /// </returns>
        public DnsWinsServerDto DnsWinsServerDto
        {
            get { return this.Context.Value as DnsWinsServerDto; }
        }

        /// <summary>
        /// Техническое название объекта.
        /// </summary>
        [Column("name", DisplayIndex = 2, CanChangeVisibility = false, SortDirection = ColumnSortDirection.Ascending)]
        public string ServerName
        {
            get
            {
                // A row with an address shows the address together with the node name in the
                // tunnel format; otherwise only the name is shown.
                return this.HasAddress
                    ? string.Format(CultureInfo.CurrentCulture, Resources.tunnelOnNetworkNode, this.DnsWinsServerDto.Address, this.DnsWinsServerDto.Name)
                    : this.DnsWinsServerDto.Name;
            }
        }

        /// <summary>
        /// Название сетевого проекта, содержащего узел.
        /// </summary>
        [Column("Network", DisplayIndex = 3, CanChangeVisibility = false)]
        public string NetworkName
        {
            get { return this.DnsWinsServerDto.NetworkName; }
        }

        /// <summary>
        /// Название сегмента сети, в котором находится сервер.
        /// </summary>
        [Column("Segment", DisplayIndex = 10, CanChangeVisibility = false)]
        public string DnsSegmentName
        {
            // Unlike DnsWinsServerViewModel, the segment is shown even for address rows.
            get { return this.DnsWinsServerDto.DnsSegmentName; }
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
                // This is not suppressed for address rows; both numbers are formatted as
                // four-digit hex.
                return string.Format(
                    "{0:X4} {1:X4}",
                    this.DnsWinsServerDto.NetworkNumber,
                    this.DnsWinsServerDto.NetworkNodeInnerId);
            }
        }

        /// <summary>
        /// Номер сегмента сети, в котором находится сервер DNS или WINS.
        /// </summary>
        [Column("NetworkNumber2", DisplayIndex = 30, IsVisible = false)]
        public string Number
        {
            get { return this.DnsWinsServerDto.NetworkNumber.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Значение, указывающее, тип модели сервера.
        /// </summary>
        [Column("NetworkNodeType", DisplayIndex = 1, CanChangeVisibility = false, TemplateName = "NccNodeTypeTemplate")]
        public DomainModel NodeType
        {
            get { return this.DnsWinsServerDto.Type; }
        }

        /// <summary>
        /// Значение, указывающее, что на сервере прописан ip-адрес.
        /// </summary>
        public bool HasAddress
        {
            get { return !string.IsNullOrWhiteSpace(this.DnsWinsServerDto.Address); }
        }

        /// <summary>
        /// Значение, указывающее, какой тип объекта. Чтобы в списке отличать обычный сервер от узла маршрутизации.
        /// </summary>
        public bool IsNetworkNode
        {
            get { return string.IsNullOrWhiteSpace(this.DnsWinsServerDto.Address); }
        }

        /// <summary>
        /// Значение, указывающее, что это шлюз.
        /// </summary>
        public bool IsGateway
        {
            get { return false; }
        }

        /// <summary>
        /// Значение, указывающее, что это группа координатора c DNS или WINS сервером.
        /// </summary>
        public bool IsGroupingCoordinator
        {
            get { return this.DnsWinsServerDto.IsGroupingCoordinator; }
        }

        /// <summary>
        /// Значение, указывающее, что это узел VipNet сети.
        /// </summary>
        public bool RegisteredInNcc
        {
            get { return false; }
        }

        /// <summary>
        /// Возвращает значение, определяющее, 
        /// является ли текущий объект записью IP-адреса (а не информации о сетевом узле).
        /// </summary>
        /// <returns>
        /// true - если это запись IP-адреса, false - в противном случае.
        /// </returns>
        public bool IsAddressElement()
        {
            // Grouping rows without an address are counted as nodes here, so this returns false
            // for them.
            return !this.IsGroupingCoordinator && !this.IsNetworkNode;
        }
    }
}
