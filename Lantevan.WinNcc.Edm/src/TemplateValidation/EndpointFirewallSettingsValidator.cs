/*
 * Checks an endpoint firewall settings section with FirewallSettingValidation, using a repository
 * created without events. Unlike the coordinator variant, it passes when GetErrors() yields no
 * items rather than through IsSuccess().
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Templates;

namespace Lantevan.WinNcc.Edm.TemplateValidation
{
	/// <summary>
	/// Проверка секции "Настройки межсетевого экрана рабочей станции" (возвращает true если проверка успешна)
	/// </summary>
	public class EndpointFirewallSettingsValidator : TemplateSectionValidator<FirewallSettingsSection>
	{
		public override TemplateSectionType SectionType { get { return TemplateSectionType.EndpointFirewallSettings; } }

		internal override Tuple<bool, string> ValidateSectionProtected(FirewallSettingsSection section)
		{
			// Missing settings fail immediately, before any repository is created.
			if (section.Settings == null)
				return new Tuple<bool, string>(false, string.Empty);

			using (var repo = RepositoryFactory.CreateWithoutEvents())
			{
				var validationResult = FirewallSettingValidation.Validate(section.Settings, null, repo);

				return new Tuple<bool, string>(!validationResult.GetErrors().Any(), string.Empty);
			}
		}
	}
}
