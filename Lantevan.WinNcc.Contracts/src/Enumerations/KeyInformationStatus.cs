namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// статут информации о ключах
    public enum KeyInformationStatus
    {
        /// не готово для отправки
        NotReadyToSend =0,
        /// готово для отправки
        ReadyToSend = 1,
        /// отправлено
        Sent =2,
        /// изменились компоненты недоступного сетевого узла
        ComponentsForUnAvailableNetworkNodeChanged = 3,
        /// изменения есть, создание не запрошено
        NotRequested = 4,
        /// требуется создание
        RequireCreating = 5,
        /// загружено
        Loaded = 6,
        /// требуется пересоздать ключевой носитель пользователя
        FilledIn = 7
    }
}
