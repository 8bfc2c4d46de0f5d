namespace Lantevan.WinNcc.Core
{
    /// <summary>
    /// Контружелерские колонки заполняемые в КИ.FileWatcher
    /// </summary>
    public enum StatisticsKeyForFileWatcher
    {
        /// <summary>
        /// Получен квитанционный конверт
        /// </summary>
        GetCtlInFileWatcher,
        
        /// <summary>
        /// Начало передачи рпл-файла
        /// </summary>
        StartSendRplToNccServer,
        
        /// <summary>
        /// Полное имя файла
        /// </summary>
        RplFileName
    }

    /// <summary>
    /// Контрольные колонки заполняемые в КИ.Network
    /// </summary>
    public enum StatisticsKeyForNccService
    {
        /// <summary>
        /// Получен рпл-файл
        /// </summary>
        GetRplToNccService,
        
        /// <summary>
        /// Начало разбора запроса
        /// </summary>
        RequestEnvelopeLogStarted,
        
        /// <summary>
        /// Конец разбора запроса
        /// </summary>
        RequestEnvelopeLogCompleted,
        
        /// <summary>
        /// Начало отправки тииквитанционного конверта
        /// </summary>
        ReceiptEnvelopeSendStarted,
        
        /// <summary>
        /// Конец отправки тииквитанционного конверта
        /// </summary>
        ReceiptEnvelopeSendCompleted,
        
        /// <summary>
        /// Начало обработки запроса
        /// </summary>
        RequestProccessingStarted,
        
        /// <summary>
        /// Начало создания рабочего места
        /// </summary>
        WorkstationCreationStarted,
        
        /// <summary>
        /// Конец создания рабочего места
        /// </summary>
        WorkstationCreationCompleted,
        
        /// <summary>
        /// Начало создания пользователя
        /// </summary>
        UserCreationStarted,
        
        /// <summary>
        /// Конец создания пользователя
        /// </summary>
        UserCreationCompleted,
        
        /// <summary>
        /// Начало регистрации пользоватля в узле
        /// </summary>
        UserRegistrationOnNodeStarted,
        
        /// <summary>
        /// Конец регистрации пользоватля в узле
        /// </summary>
        UserRegistrationOnNodeCompleted,
        
        /// <summary>
        /// Начало регистрации пользоватля в ролях
        /// </summary>
        RegistrationInRolesStarted,
        
        /// <summary>
        /// Конец регистрации пользоватля в ролях
        /// </summary>
        RegistrationInRolesCompleted,
        
        /// <summary>
        /// Начало установки связей рабочего места и пользователя с узлом
        /// </summary>
        NetworkNodeLinksCreationStarted,
        
        /// <summary>
        /// Конец установки связей рабочего места и пользователя с узлом
        /// </summary>
        NetworkNodeLinksCreationCompleted,
        
        /// <summary>
        /// Конец обработки запроса
        /// </summary>
        RequestProccessingCompleted,
        
        /// <summary>
        /// Начало создания папок
        /// </summary>
        DirectoriesCreationStarted,
        
        /// <summary>
        /// Конец создания папок
        /// </summary>
        DirectoriesCreationCompleted,
        
        /// <summary>
        /// Сообщение в кца отправлено
        /// </summary>
        MessageToKcaSent,
        
        /// <summary>
        /// Сообщение в рц отправлено
        /// </summary>
        ReplyToRcSent,
        
        /// <summary>
        /// Полное имя файла
        /// </summary>
        RplFileName
    }
}
