using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Подразделение.
    /// </summary>
    [DtoDomainType(DomainType = DomainModel.Collective)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    [DtoValidationOptions(DomainModel.Collective)]
    public class CollectiveDto : BaseDto
    {
        /// <summary>
        /// Отображается ли подразделение как включенное на схеме.
        /// </summary>
        [DataMember]
        public bool IsOn { get; set; }
    }
}
