namespace Lantevan.WinNcc.Edm.Entities
{
    /// <summary>
    /// Возможности использования DNS
    /// </summary>
    public enum DnsResolving
    {
        /// <summary>
        /// Недоступно
        /// </summary>
        Unavailable,
        
        /// <summary>
        /// Использовать разрешение DNS
        /// </summary>
        Use,

        /// <summary>
        /// Не использовать
        /// </summary>
        DoNotUse
    }
}
