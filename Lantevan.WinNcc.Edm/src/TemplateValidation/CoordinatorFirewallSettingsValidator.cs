/*
 * Checks a coordinator firewall settings section by running FirewallSettingValidation over its
 * settings with a repository created without events. The section passes when the result reports
 * IsSuccess().
 */
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;
using System;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	/// <summary>
	/// Проверка секции "Настройки межсетевого экрана координатора" (возвращает true если проверка успешна)
	/// </summary>
	public class CoordinatorFirewallSettingsValidator : TemplateSectionValidator<FirewallSettingsSection>
	{
		public override TemplateSectionType SectionType { get { return TemplateSectionType.FirewallSettings; } }

		internal override Tuple<bool, string> ValidateSectionProtected(FirewallSettingsSection section)
		{
			// Missing settings fail immediately with an empty message, before any repository is
			// opened.
			if (section.Settings == null)
				return new Tuple<bool, string>(false, string.Empty);

			using (var repo = RepositoryFactory.CreateWithoutEvents())
			{
				var validationResult = FirewallSettingValidation.Validate(section.Settings, null, repo);

				return new Tuple<bool, string>(validationResult.IsSuccess(), string.Empty);
			}
		}
	}
}
