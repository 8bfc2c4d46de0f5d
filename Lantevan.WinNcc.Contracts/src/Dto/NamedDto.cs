/*
 * Abstract base that adds a validated Name to BaseDto. Validation is tied to rule sets: Division,
 * Workstation, Coordinator, User and NetworkGroup each combine, with And, a not-null check, a
 * length check and a negated regex. Outside these rule sets no validator applies to Name.
 */
using System.Runtime.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Lantevan.WinNcc.Contracts.Dto
{
	[DataContract(Namespace = "http://winncc.example")]
	public abstract class NamedDto : BaseDto
	{
		/// <summary>
		/// The length limit is 1 to 50 for every rule set except User, which allows 56. Division's
		/// length rule names no message resource, so it uses the library's default template.
		/// Negated = true makes each regex fail when the pattern matches anywhere, so a single * ?
		/// &amp; : \ / " or | rejects the name. For example, "A/B" fails and "A-B" passes.
		/// </summary>
		[DataMember]
		[NotNullValidator(Ruleset = "Division", MessageTemplateResourceName = "NameCannotBeEmpty")]
		[NotNullValidator(Ruleset = "Workstation", MessageTemplateResourceName = "NameCannotBeEmpty")]
		[NotNullValidator(Ruleset = "Coordinator", MessageTemplateResourceName = "NameCannotBeEmpty")]
		[NotNullValidator(Ruleset = "User", MessageTemplateResourceName = "NameCannotBeEmpty")]
		[NotNullValidator(Ruleset = "NetworkGroup", MessageTemplateResourceName = "NameCannotBeEmpty")]
		[ValidatorComposition(CompositionType.And, Ruleset = "Division")]
		[ValidatorComposition(CompositionType.And, Ruleset = "Workstation")]
		[ValidatorComposition(CompositionType.And, Ruleset = "Coordinator")]
		[ValidatorComposition(CompositionType.And, Ruleset = "User")]
		[ValidatorComposition(CompositionType.And, Ruleset = "NetworkGroup")]
		[StringLengthValidator(1, 50, Ruleset = "Division")]
		[StringLengthValidator(1, 50, Ruleset = "Workstation", MessageTemplateResourceName = "LengthShouldBeInRangeOf1To50")]
		[StringLengthValidator(1, 50, Ruleset = "NetworkGroup", MessageTemplateResourceName = "LengthShouldBeInRangeOf1To50")]
		[StringLengthValidator(1, 56, Ruleset = "User", MessageTemplateResourceName = "LengthShouldBeInRangeOf1To56")]
		[StringLengthValidator(1, 50, Ruleset = "Coordinator", MessageTemplateResourceName = "LengthShouldBeInRangeOf1To50")]
		[RegexValidator(@"[\*\?&:\\/\""\|]+", Negated = true, Ruleset = "Division", MessageTemplateResourceName = "NameContainsInvalidCharacters")]
		[RegexValidator(@"[\*\?&:\\/\""\|]+", Negated = true, Ruleset = "Workstation", MessageTemplateResourceName = "NameContainsInvalidCharacters")]
		[RegexValidator(@"[\*\?&:\\/\""\|]+", Negated = true, Ruleset = "Coordinator", MessageTemplateResourceName = "NameContainsInvalidCharacters")]
		[RegexValidator(@"[\*\?&:\\/\""\|]+", Negated = true, Ruleset = "User", MessageTemplateResourceName = "NameContainsInvalidCharacters")]
		[RegexValidator(@"[\*\?&:\\/\""\|]+", Negated = true, Ruleset = "NetworkGroup", MessageTemplateResourceName = "NameContainsInvalidCharacters")]
		public string Name { get; set; }

		/// <summary>
		/// Uses the runtime type name, so an endpoint prints as "DtoType = EndpointDto, Id = 5,
		/// Name = Gate, ActionType = " followed by its action; a null Name prints as empty.
		/// </summary>
		public override string ToString()
		{
			return string.Format("DtoType = {0}, Id = {1}, Name = {2}, ActionType = {3}", GetType().Name, Id, Name, ActionType);
		}
	}
}
