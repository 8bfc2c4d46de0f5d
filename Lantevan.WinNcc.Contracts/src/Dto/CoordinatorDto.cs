using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Metadata;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Координатор.
    /// </summary>
    [DtoDomainType(DomainType = DomainModel.Coordinator)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    [DtoValidationOptions(DomainModel.Coordinator, RuleSet = "Coordinator")]
    public class CoordinatorDto : NetworkNodeDto
    {
        /// <summary>
        /// Starts with an empty list so that callers can add ranges without a null check. A
        /// deserialized instance may still carry null if the sender sent null.
        /// </summary>
        public CoordinatorDto()
        {
            TunnelIPRanges = new List<TunnelIPRangeDto>();
        }

        /// <summary>
        /// Настройки внешнего межсетевого экрана.
        /// </summary>
        [DataMember]
        public FirewallSettingsDto CoordinatorFirewallSettings { get; set; }

        /// <summary>
        /// Есть ли у координатора МЭ шлюза.
        /// </summary>
        [DataMember]
        public bool IsGateway { get; set; }

        /// <summary>
        /// Номер внутреннего сегмента.
        /// </summary>
        [DataMember]
        public int? NumberInsideNetwork { get; set; }

        /// <summary>
        /// Число существующих туннелей с узлами сегмента.
        /// </summary>
        [DataMember]
        public int TunnelsCount { get; set; }

        /// <summary>
        /// Настройки внутреннего межсетевого экрана.
        /// </summary>
        [DataMember]
        public FirewallSettingsDto WorkstationFirewallSettings { get; set; }

        /// <summary>
        /// Диапазоны адресов туннелей.
        /// </summary>
        [DataMember]
        public List<TunnelIPRangeDto> TunnelIPRanges { get; set; }
    }
}
