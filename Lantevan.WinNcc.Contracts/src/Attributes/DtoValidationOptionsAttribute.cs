using System;

namespace Lantevan.WinNcc.Contracts.Attributes
{
	/// <summary>
	/// One per class; supplies the domain model and optional ruleset used to validate a DTO.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class DtoValidationOptionsAttribute : Attribute
	{
		public DtoValidationOptionsAttribute(DomainModel domainModel)
		{
			DomainModel = domainModel;
		}

		/// <summary>
		/// Доменная модель для получения параметров.
		/// </summary>
		public DomainModel DomainModel { get; set; }

		/// <summary>
		/// Набор проверок. По умолчанию null.
		/// При null проверка осуществляется без учета набора.
		/// </summary>
		public string RuleSet { get; set; }
	}
}
