using System;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Интерфейс для класса запроса.
    /// </summary>
    public interface IRequest
    {
        /// <summary>
        /// Уникальный идентификатор запроса.
        /// </summary>
        Guid RequestId { get; }
    }
}
