namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Настройки заставки: язык, полученный от сервера при последнем подключении.
    /// </summary>
    public class SplashScreenSettings
    {
        /// <summary>
        /// Идентификатор языка (LCID).
        /// </summary>
        public int Lcid { get; set; }
    }
}
