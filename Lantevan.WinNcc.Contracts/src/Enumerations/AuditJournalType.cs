namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// Типы аудита
    public enum AuditJournalType
    {
        /// Все события
        AllAuditEvents = 1,
        /// Управление конфигурацией сети
        NetworkConfigurationManagement = 2,
        /// Взаимодействие с сетью
        NetworkInteraction = 3,
        /// Обновление программного обеспечения
        SoftwareUpdate = 4,
        /// Управление лицензиями
        LicenseManagement = 5,
        /// Управление настройками
        SettingsManagemnt = 6,
        /// Управление пользователями ЦУС
        SystemUsersManagement = 7,
        /// Вход/Выход из программы
        LoginOrLogout = 8,
        /// Восстановление системы из резервной копии
        SystemConfigurationRecover = 9,
        /// Начальное развертывание системы
        InitialDeployment = 10,
        /// Контроль целостности журнала
        JournalIntegrityCheck = 11,
    }
}
