namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// тип информационного конверта
    public enum InformationType
    {
        /// Информация об изменении в Ключах физических узлов
        NodeKey = 0,
        /// Информация об изменении в ключах пользователей
        UserKey = 1,
        /// Информация об обновлении ключей физических узлов
        NodeKeyUpdate = 2,
        /// <summary>
        /// These three members carry no description, so a display that reads comments shows nothing
        /// for them. RcRequest and RplRequest are separate values, 3 and 5, and are not
        /// interchangeable.
        /// </summary>
        RcRequest = 3,
        /// <summary>
        /// Values must stay fixed, because the numbers identify the information kind to whatever
        /// reads them.
        /// </summary>
        CrlDistributionSchedule = 4,
        RplRequest = 5,
        /// Отправка сертификата
        Certificate = 6,
        /// Ниформация о начале операции резервного копирования
        BackupStarted = 7,
        /// Информация о завершении операции резервного копирования
        BackupCompleted = 8,
        /// Ниформация о начале операции восстановления
        RestoreStarted = 9,
        /// Информация о завершении операции восстановления
        RestoreCompleted = 10,
        /// Информация о компрометации
        Compromise = 11,
        /// Информация об ошибке создания резервной копии.
        BackupFailed = 12,
        /// Информация о включении режима КЦ-2
        Kc2On = 13,
        /// Информация о выключении режима КЦ-2
        Kc2Off = 14
    }
}
