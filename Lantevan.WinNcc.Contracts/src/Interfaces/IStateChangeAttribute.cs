namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс для определения атрибутов изменения состояния.
    /// </summary>
    public interface IStateChangeAttribute<out T>
    {
        /// <summary>
        /// Получает допустимое значение параметра.
        /// </summary>
        T Allowed { get; }
    }
}
