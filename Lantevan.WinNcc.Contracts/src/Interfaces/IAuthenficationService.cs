using System;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта операций аутентификации.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru", SessionMode = SessionMode.Required)]
    public interface IAuthenficationService
    {
        /// <summary>
        /// Изменить пароль пользователя службы.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        /// <returns>Признак удачной смены пароля.</returns>
        [OperationContract]
        bool ChangePassword(SystemUserRequest request);

        /// <summary>
        /// Создать пользователя службы.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        [OperationContract(IsOneWay = true)]
        void CreateSystemUser(SystemUserRequest request);

        /// <summary>
        /// Удаление пользователей службы.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        [OperationContract(IsOneWay = true)]
        void DeleteSystemUser(BatchRequest<string> request);

        /// <summary>
        /// Проверить, существует ли в системе учетная запись текущего пользователя.
        /// </summary>
        /// <returns>True, если учетная запись существует, false, если не существует.</returns>
        [OperationContract]
        bool EnsureCurrentUserExists();

        /// <summary>
        /// Осуществляет вход пользователя службы в систему.
        /// </summary>
        /// <param name="userName">Имя пользователя службы.</param>
        /// <param name="password">Сериализованный пароль пользователя.</param>
        /// <returns>Идентификатор сессии.</returns>
        [OperationContract]
        Guid Login(string userName, byte[] password);

        /// <summary>
        /// Осуществляет выход пользователя службы из системы.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        [OperationContract]
        void Logout(SystemUserRequest request);

        /// <summary>
        /// Обновить права пользователя службы.
        /// </summary>
        /// <param name="request">Запрос в систему.</param>
        [OperationContract(IsOneWay = true)]
        void UpdateSystemUser(SystemUserRequest request);
    }
}
