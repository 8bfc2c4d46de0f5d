namespace Lantevan.WinNcc.DosNccConverter.DosRecords
{
    using Lantevan.WinNcc.Core;

    /// <summary>
    /// Адрес объекта сети из БД ДОС вида NNNNIIII (номер сети и номер объекта внутри сети, hex).
    /// </summary>
    public class DosNetworkObjectAddress
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DosNetworkObjectAddress"/>.
        /// </summary>
        /// <param name="rawValue">Адрес в том виде, в каком он записан в БД ДОС.</param>
        public DosNetworkObjectAddress(string rawValue)
        {
            this.RawValue = rawValue;
            this.NetworkNumber = DosNccFieldParser.GetNetworkNumberByInnerNetworkId(rawValue);
            this.InnerNetworkIdentifier = DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(rawValue);
        }

        /// <summary>
        /// Получает адрес одним числом: номер сети в старших 16 битах, номер объекта в младших.
        /// </summary>
        public int Address
        {
            get { return (this.NetworkNumber << 16) | this.InnerNetworkIdentifier; }
        }

        /// <summary>
        /// Получает номер объекта внутри сети.
        /// </summary>
        public int InnerNetworkIdentifier { get; private set; }

        /// <summary>
        /// Получает номер сети.
        /// </summary>
        public int NetworkNumber { get; private set; }

        /// <summary>
        /// Получает исходное значение адреса.
        /// </summary>
        public string RawValue { get; private set; }

        public override string ToString()
        {
            return this.RawValue;
        }
    }
}
