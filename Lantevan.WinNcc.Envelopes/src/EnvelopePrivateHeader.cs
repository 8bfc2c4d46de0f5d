namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс, содержащий информацию о заголовках сетевых компонент
    /// </summary>
    public class EnvelopePrivateHeader
    {
        /// <summary>
        /// Внутренний номер сети
        /// </summary>
        public int InnerIdentifier
        {
            // Filled from a 2-byte value, so it stays within the short range.
            get;
            set;
        }

        /// <summary>
        /// Сетевой адрес
        /// </summary>
        public string NetworkAdress
        {
            // A hex string of at least 12 digits, formatted from an 8-byte value.
            get;
            set;
        }

        /// <summary>
        /// Имя, переданное при создании управляющего конверта
        /// </summary>
        public string TransportEnvelopeName
        {
            get;
            set;
        }
    }
}
