namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// DTO-объект, который используется на клиенте, содержит свойство
    /// идентификатора, используемого в локальной сети
    /// </summary>
    public interface IDtoWithInnerNetworkIdentifier
    {
        /// <summary>
        /// Получает или задает идентификатор используемый в локальной сети
        /// </summary>
        int? InnerNetworkIdentifier { get; set; }
    }
}
