namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// тип исключения
    public enum ExceptionType
    {
        /// не задан
        None = 0,
        /// некорректный аргумент
        ArgumentError = 1,
        /// ошибка в бизнес-логике
        BusinessRuleError = 2,
        /// ошибка, описанная вызывающим кодом
        CustomError = 3
    }
}
