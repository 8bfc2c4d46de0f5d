using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Сегмент.
    /// </summary>
    [DtoDomainType(DomainType = DomainModel.Division)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    [DtoValidationOptions(DomainModel.Division, RuleSet = "Division")]
    public class DivisionDto : LinkableNetworkObjectDto, IObjectWithDescription
    {
    }
}
