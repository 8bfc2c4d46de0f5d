namespace Lantevan.WinNcc.Contracts.Enumerations
{
	/// Важность конфликта (поиска не соблюдённых зависимостей)
	public enum ConflictSeverity
	{
		/// Важность не задана
		None = 0,
		/// Предупреждение
		Warning = 1,
		/// Ошибка
		Error = 2,
		///Информация
		Information=3
	}
}
