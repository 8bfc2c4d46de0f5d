using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Псевдоним пользователя.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.UserAlias)]
	public class UserAliasDto : NamedDto
	{
	}
}
