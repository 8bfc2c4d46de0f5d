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
        Sent =2
    }
}
