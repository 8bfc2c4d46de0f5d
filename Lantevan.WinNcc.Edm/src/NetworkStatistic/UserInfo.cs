namespace Lantevan.WinNcc.Edm.NetworkStatistic
{
    /// <summary>
    /// Сведения о пользователе собственной сети для отчета о структуре сети.
    /// </summary>
    public class UserInfo
    {
        /// <summary>
        /// Идентификатор пользователя в БД.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Имя пользователя.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Внутренний номер пользователя в сети.
        /// </summary>
        public int InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Номер сети.
        /// </summary>
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Возвращает идентификатор ViPNet пользователя: номер сети и внутренний номер, по четыре hex-цифры.
        /// </summary>
        public string GetViPNetIdentifier()
        {
            return string.Format("{0:X4}{1:X4}", NetworkNumber, InnerNetworkIdentifier);
        }
    }
}
