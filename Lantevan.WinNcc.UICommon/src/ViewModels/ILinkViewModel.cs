using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Интерфейс связи
    /// </summary>
    public interface ILinkViewModel
    {
        /// <summary>
        /// Идентификатор контекста
        /// </summary>
        int ContextId { get; }

        /// <summary>
        /// Признак собственной сетевой связи
        /// </summary>
        bool IsOwnNetworkLink { get; }

        /// <summary>
        /// Статус связи
        /// </summary>
        LinkStatus LinkStatus { get; }

        /// <summary>
        /// Идентификатор связанного объекта
        /// (физ. интерфейс или свич)
        /// </summary>
        int LinkedObjectId { get; }

        /// <summary>
        /// Прокси объекта
        /// </summary>
        object DtoProxy { get; }

        /// <summary>
        /// Установить статус связи
        /// </summary>
        /// <param name="status">Статус связи</param>
        void SetLinkStatus(LinkStatus status);
    }
}
