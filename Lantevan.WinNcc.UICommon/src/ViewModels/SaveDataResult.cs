using System;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Класс, описывающий результат выполнения операции сохранения данных.
    /// </summary>
    public class SaveDataResult
    {
        /// <summary>
        /// Stays false when built from a request id, so a pending result never reports success.
        /// </summary>
        private readonly bool result;

        /// <summary>
        /// Инициализация экземпляра класса <see cref="SaveDataResult"/>.
        /// </summary>
        /// <param name="result">Результат операции сохранения.</param>
        public SaveDataResult(bool result)
        {
            this.result = result;
        }

        /// <summary>
        /// Инициализация экземпляра класса <see cref="SaveDataResult"/>.
        /// </summary>
        /// <param name="requestId">
        /// Идентификатор запроса на выполнение операции сохранения.
        /// </param>
        public SaveDataResult(Guid requestId)
        {
            // A non-empty id marks the save as pending; an empty Guid makes it look finished and
            // unsuccessful.
            RequestId = requestId;
        }

        /// <summary>
        /// Возвращает идентификатор запроса на выполнение сохранения данных.
        /// </summary>
        public Guid RequestId { get; private set; }

        /// <summary>
        /// Возвращает true, если выполнение сохранения данных отложено; в противном случае — false.
        /// </summary>
        public bool IsPending()
        {
            // Pending is decided by the id alone, not by which constructor was used.
            return RequestId != Guid.Empty;
        }

        /// <summary>
        /// Возвращает true, если сохранение данных успешно выполнено; в противном случае — false.
        /// </summary>
        public bool IsSuccessed()
        {
            // Success requires both not pending and a true result.
            return !IsPending() && result;
        }
    }
}
