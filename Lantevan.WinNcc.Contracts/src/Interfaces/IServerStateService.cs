using System;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс сервиса для работы с внутренними блокировками сервера.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru")]
    public interface IServerStateService
    {
        /// <summary>
        /// Отменяет выполнение операции с указанным идентфикатором.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CancelOperation(CancelRequest request);

        /// <summary>
        /// Проверяет текущее состояние сервера.
        /// </summary>
        [OperationContract]
        ServerStatusDto CheckServerStatus(BaseRequest baseRequest);

        /// <summary>
        /// Удаляет блок на работу с БД.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ClearDbBlock();
        
        /// <summary>
        /// Удаляет любой блок на работу с базой данных и конвертацией.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ClearServerBlock();

        /// <summary>
        /// Удаляет общий блок.
        /// </summary>
        void ClearComplexBlock();

        /// <summary>
        /// Удаляет блок конвертации.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ClearServerBlockForConvertation();

        /// <summary>
        /// Включает блок на работу с БД.
        /// </summary>
        /// <param name="blockMessage">Сообщение о причине блокировки, которое будет выводиться клиенту.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Выполняемый запрос.</param>
        /// <param name="lockState">Уровень блокировки.</param>
        /// <param name="shouldNotifyClient">Флаг, указывающий, что клиентам нужно отправить сообщение заблокированном состоянии.</param>
        /// <param name="timeOut">Интервал ожидания запроса, пока выполняются какие-либо действия</param>
        /// <returns>Флаг, указывающий, что блок был успешно установлен.</returns>
        [OperationContract]
        bool EnableDbBlock(string blockMessage, Guid sessionId, Guid requestId, InternalLockState lockState = InternalLockState.NccModifyData, bool shouldNotifyClient = true, int timeOut = 5000);

        /// <summary> Включает комплексный блок.
        /// </summary>
        /// <param name="blockMessage">Сообщение о причине блокировки, которое будет выводиться клиенту.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Выполняемый запрос.</param>
        /// <param name="lockState">Уровень блокировки.</param>
        /// <param name="shouldNotifyClient">Флаг, указывающий, что клиентам нужно отправить сообщение заблокированном состоянии.</param>
        /// <param name="timeOut">Интервал ожидания запроса, пока выполняются какие-либо действия</param>
        /// <returns>Флаг, указывающий, что блок был успешно установлен.</returns>
        [OperationContract]
        bool EnableComplexBlock(string blockMessage, Guid sessionId, Guid requestId, InternalLockState lockState = InternalLockState.NccModifyData, bool shouldNotifyClient = true, int timeOut = 5000);

        /// <summary>
        /// Включает блок сервера.
        /// </summary>
        /// <param name="blockMessage">Сообщение о причине блокировки, которое будет выводиться клиенту.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Выполняемый запрос.</param>
        /// <param name="shouldNotifyClient">Флаг, указывающий, что клиентам нужно отправить сообщение заблокированном состоянии.</param>
        /// <param name="timeOut">Интервал ожидания запроса, пока выполняются какие-либо действия</param>
        /// <returns>Флаг, указывающий, что блок был успешно установлен.</returns>
        [OperationContract]
        bool EnableServerBlock(string blockMessage, Guid sessionId, Guid requestId, bool shouldNotifyClient = true, int timeOut = 5000);

        /// <summary>
        /// Включает блок на конвертацию хранилища.
        /// </summary>
        /// <param name="blockMessage">Сообщение о причине блокировки, которое будет выводиться клиенту.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Выполняемый запрос.</param>
        /// <param name="shouldNotifyClient">Флаг, указывающий, что клиентам нужно отправить сообщение заблокированном состоянии.</param>
        /// <param name="timeOut">Интервал ожидания запроса, пока выполняются какие-либо действия</param>
        /// <returns>Флаг, указывающий, что блок был успешно установлен.</returns>
        [OperationContract]
        bool EnableServerBlockForConvertation(string blockMessage, Guid sessionId, Guid requestId, bool shouldNotifyClient = true, int timeOut = 5000);

        /// <summary>
        /// Уведомляет сервер о завершении процедуры конвертации.
        /// </summary>
        [OperationContract]
        void NotifyAboutConvertationCompleted();

        /// <summary>
        /// Уведомляет сервер о запуске процедуры конвертации.
        /// </summary>
        /// <param name="sessionId">Id сессии, которая запустила конвертацию.</param>
        [OperationContract]
        void NotifyAboutConvertationStarted(Guid sessionId);
    }
}
