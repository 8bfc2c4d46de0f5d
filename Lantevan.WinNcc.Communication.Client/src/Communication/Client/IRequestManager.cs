using System;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>Интерфейс менеджера запросов.</summary>
    public interface IRequestManager
    {
        /// <summary>Добавляет запрос.</summary>
        void AddRequest(Guid requestId);

        /// <summary>Удаляет запрос.</summary>
        void RemoveRequest(Guid requestId);

        /// <summary>Прерывает запрос с заданным идентификатором.</summary>
        void BreakRequest(Guid requestId);

        /// <summary>Обновляет окно ожидания.</summary>
        void UpdateWaitingDialog();

        /// <summary>Закрывает окно ожидания.</summary>
        void CloseWaitingDialog();

        /// <summary>Показывает сообщение о закрытии сессии с сервером.</summary>
        void ShowSessionAbortError();
    }
}
