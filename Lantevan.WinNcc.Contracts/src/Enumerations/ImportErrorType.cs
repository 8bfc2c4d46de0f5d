namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// тип ошибки импорта
	public enum ImportErrorType
	{
        /// неизвестный
	    Unknown,
        /// конфликт данных прикладных задач
		ConflictAppliedTasksData,
        /// конфликт данных узлов сети
		ConflictNetworkNodesData,
        /// конфликт данных шлюза
		ConflictGatewayData,
        /// конфликт данных ЦУС
		ConflictNccData,
        /// данные о пользователях сети противоречат задаче
		InconsistentUserInfo,
        /// данные о службах противоречат задаче
		InconsistentDivisionInfo,
        /// данные об узлах сети противоречат задаче
		InconsistentNodeInfo,
        /// прикладные задачи не согласованы
		InconsistentAppliedTasks,
        /// недопустимое условие в лицензии
		InconsistentLicense,
        /// предложение не является допустимым вариантом
		InconsistentVariant,
        /// некорректная лицензия
		IncorrectLicense,
        /// версия лицензии не соответствует локальной
		IncorrectLicenseVersion
	}
}
