using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.QueryObjects;

namespace Lantevan.WinNcc.Contracts.Dto
{
	/// <summary>
	/// Пользователь.
	/// </summary>
	[DataContract(Namespace = "http://winncc.example")]
	[DtoDomainType(DomainType = DomainModel.User)]
	[DtoValidationOptions(DomainModel.User, RuleSet = "User")]
	public class UserDto : LinkableObjectWithIdentifierDto, IObjectWithDescription
	{
		/// <summary>
		/// Starts with an empty list, so the translator can append aliases.
		/// </summary>
		public UserDto()
		{
			UserAliases = new List<UserAliasDto>();
		}

		/// <summary>
		/// Дополнительные параметры действия над пользователем.
		/// </summary>
		[DataMember]
		public ActionParameterForUserDto ActionParameter { get; set; }

		/// <summary>
		/// Псевдонимы пользователя.
		/// </summary>
		[DataMember]
		public List<UserAliasDto> UserAliases { get; set; }
	}
}
