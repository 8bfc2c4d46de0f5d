namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Конфигурационный объект, который может содержать описание.
    /// </summary>
    public interface IObjectWithDescription
    {
        /// <summary>
        /// Примечание.
        /// </summary>
        string Description { get; set; }
    }
}
