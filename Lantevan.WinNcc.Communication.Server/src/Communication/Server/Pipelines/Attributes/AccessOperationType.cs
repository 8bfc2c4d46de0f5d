namespace Lantevan.WinNcc.Communication.Server.Pipelines.Attributes
{
    /// <summary>
    /// Тип доступа, который требует метод сервиса.
    /// </summary>
    public enum AccessOperationType
    {
        /// <summary>
        /// Тип доступа не определен.
        /// </summary>
        NotDefined = 0,

        /// <summary>
        /// Чтение данных.
        /// </summary>
        Read = 1
    }
}
