namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    /// <summary>
    /// Типы скорости связи для мобильного клиента (IBS VDI)
    /// </summary>
    public static class TerminalIbsVdiConnectionTypes
    {
        /// <summary>
        /// Значение по умолчанию - default
        /// </summary>
        public const string Default = "default";

        /// <summary>
        /// Очень высокая скорость, например, для домашнего интернета - high-speed
        /// </summary>
        public const string HighSpeed = "high-speed";

        /// <summary>
        /// Высокая скорость, например LAN - lan
        /// </summary>
        public const string Lan = "lan";

        /// <summary>
        /// Низкая скорость, например Dial-UP - low-speed
        /// </summary>
        public const string LowSpeed = "low-speed";

        /// <summary>
        /// Модемное соединение - modem
        /// </summary>
        public const string Modem = "modem";

        /// <summary>
        /// Спутниковое соединение - satellite
        /// </summary>
        public const string Satellite = "satellite";

        /// <summary>
        /// Высокая скорость, например домашние оптические сети - wan
        /// </summary>
        public const string Wan = "wan";
    }
}
