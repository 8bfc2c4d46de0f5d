namespace Lantevan.WinNcc.Core.Logging
{
    using System;

    /// <summary>
    /// Представляет информацию о запросе
    /// </summary>
    public interface IRequestInfo
    {
        /// <summary>
        /// Gets or sets идентификатор запроса
        /// </summary>
        Guid RequestId { get; set; }
    }
}
