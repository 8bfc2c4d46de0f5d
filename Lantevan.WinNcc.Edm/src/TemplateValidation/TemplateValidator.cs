/*
 * Validates a template by sending each section to the validator registered for its section type in
 * a static dictionary, which the static constructor fills once. Sections without a registered
 * validator are skipped and produce no result.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	public class TemplateValidator
	{
		/// <summary>
		/// Shared by every TemplateValidator instance, with one validator object per section type
		/// that is reused across all calls.
		/// </summary>
		private static readonly IDictionary<TemplateSectionType, ITemplateSectionValidator> validatorCache =
			new Dictionary<TemplateSectionType, ITemplateSectionValidator>();

		static TemplateValidator()
		{
			InitializeSectionValidators();
		}

		/// <summary>
		/// Проверить шаблон
		/// </summary>
		/// <returns>Результаты проверки секций шаблона.</returns>
		public IEnumerable<TemplateValidationResult> Validate(Template template)
		{
			// The query is deferred, so the validators run each time the result is enumerated and
			// never run if it is not enumerated.
			var result = template
				.Sections
				.Where(section => validatorCache.ContainsKey(section.SectionType))
				.Select(s => validatorCache[s.SectionType].Validate(s));
			return result;
		}

		private static void InitializeSectionValidators()
		{
			validatorCache[TemplateSectionType.Name] = new NameSectionValidator();
			validatorCache[TemplateSectionType.Roles] = new RolesSectionValidator();
			validatorCache[TemplateSectionType.IPServer] = new ServerIpAddressSectionValidator();
			validatorCache[TemplateSectionType.Coordinator] = new CoordinatorSectionValidator();
			validatorCache[TemplateSectionType.FirewallSettings] = new CoordinatorFirewallSettingsValidator();
			validatorCache[TemplateSectionType.EndpointFirewallSettings] = new EndpointFirewallSettingsValidator();
		}
	}
}
