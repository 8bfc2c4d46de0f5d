using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
	
    /// Уровень доступа к функциональности системы мандатного контроля целостности
	public enum PermissionLevelCharType
	{
		/// Первый уровень доступа
        [ResourceDescription("Minimum")]
        Minimum = '0',

        /// Второй уровень доступа
        [ResourceDescription("Middle")]
        Middle = '1',

        /// Третий уровень доступа
        [ResourceDescription("Maximum")]
        Maximum = '2',

        /// Специальный уровень доступа
        [ResourceDescription("Special")]
        Special = '3'
	}
}
