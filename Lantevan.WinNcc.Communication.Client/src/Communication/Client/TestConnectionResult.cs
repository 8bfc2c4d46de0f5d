using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Communication.Client
{
    /// <summary>Результат тестирования связи.</summary>
    public enum TestConnectionResult
    {
        /// <summary>Связь установлена успешно.</summary>
        [EnumMember]
        Success,

        /// <summary>Ошибка аутентификации.</summary>
        [EnumMember]
        SecurityException,

        /// <summary>Ошибка связи с ресурсом.</summary>
        [EnumMember]
        CommunicationException,

        /// <summary>Ошибка истечения времени запроса к ресурсу.</summary>
        [EnumMember]
        TimeoutException,

        /// <summary>Пользователяльская сессия уже существует.</summary>
        [EnumMember]
        UsersSesionExists,

        /// <summary>Неправильная версия ПО.</summary>
        [EnumMember]
        IncorrectBuildVersion,
    }
}
