/*
 * Converts a network node's stored configuration settings into a transfer object, adding the node
 * id, settings type and settings content to what the base translator fills. Building new settings
 * from a transfer object is refused.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
	[Translator(typeof(ConfigurationSettingsForNetworkNodeDto), typeof(ConfigSettings))]
	public class ConfigurationSettingsTranslator:
		BaseTranslator2<ConfigSettings, ConfigurationSettingsForNetworkNodeDto>
	{

		public ConfigurationSettingsTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
			: base(repository, licenseContainer)
		{
		}

		protected override ConfigSettings CreateNewEntity(ConfigurationSettingsForNetworkNodeDto dto)
		{
			// Settings are created through their network node, never from transfer data.
			throw new InvalidOperationException("Невозможно создать новые настройки из dto.");
		}

		protected override void FillDataFromEntityToDto(ConfigSettings entity, ConfigurationSettingsForNetworkNodeDto dto)
		{
			base.FillDataFromEntityToDto(entity, dto);
			// The settings must be attached to a node; a null NetworkNode makes this line throw.
			dto.NetworkNodeId = entity.NetworkNode.Id;
			dto.SettingsType = entity.ConfigSettingsType;
			dto.Settings = entity.Settings;
		}
	}
}
