using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Тип вводимой в программу лицензии
	public enum LicenseCategory
	{
		///Информация о сети.
		[ResourceDescription("NetworkInformation")]
		InformationAboutNetworkProperty=1,
		/// Количество объектов сети.
		[ResourceDescription("NetworkObjectsLimitCount")]
		NetworkObjectsLimitCount,
		///Доп. ин-ция
		[ResourceDescription("SupplementalInformationProperty")]
		SupplementalInformationProperty,
		/// Свойства дополнительных ролей.
		[ResourceDescription("ParametersAdditionRoles")]
		ParametersAdditionRoles,
		/// Ограничения количества узлов сети.
		[ResourceDescription("NodeInRolesLimitCount")]
		NodeInRolesLimitCount
	}
}
