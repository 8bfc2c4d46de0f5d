namespace Lantevan.WinNcc.Edm
{
    using Lantevan.WinNcc.Contracts.Attributes;

    /// <summary>
    /// Статусы ключей.
    /// </summary>
    public enum KeysStatus
    {
        /// <summary>
        /// Требуется сгенерировать ключи.
        /// </summary>
        RequiredToGenerate = 0,

        /// <summary>
        /// Требуется отправить ключи из журнала неотправленных файлов в Координатор.
        /// </summary>
        RequiredTransferToNcc = 1,

        /// <summary>
        /// Ключи были экспортированы в Координатор.
        /// </summary>
        TransferedToNcc = 2,

        /// <summary>
        /// Ключи сохранены в файл.
        /// </summary>
        TransferedAsFile = 3,

        /// <summary>
        /// Ключи удалены администратором, требуется генерация новых.
        /// </summary>
        RemovedByAdministrator = 4,

        /// <summary>
        /// Ключи отправлены по сети через координатор (рассылка).
        /// </summary>
        MovedInDistribution = 5,

        /// <summary>
        /// Ключи конвертированы в положение защищенном внешним ключом и требуется отправка в Загрузчики.
        /// </summary>
        Converted = 6,

        /// <summary>
        /// Ключи скомпрометированы (необходима замена).
        /// </summary>
        Compromised = 7,

        /// <summary>
        /// Требуется обновить данные УЦ
        /// </summary>
        RequiredCADataUpdates = 12,

        /// <summary>
        /// Данныее УЦ были экспортированы в Координатор.
        /// </summary>
        CADataUpdatesTransferedToNcc = 14,

        /// <summary>
        /// Применение нового варианта ключей.
        /// </summary>
        ApplyNewVariantKey = 17
    }
}
