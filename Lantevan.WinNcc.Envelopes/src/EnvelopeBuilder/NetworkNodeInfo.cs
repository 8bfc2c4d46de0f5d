using System;

namespace Lantevan.WinNcc.Envelopes.EnvelopeBuilder
{
    /// <summary>
    /// Информация об узле сети
    /// </summary>
    public class NetworkNodeInfo
    {
        /// <summary>
        /// Конструктор класса "NetworkNodeInfo"
        /// </summary>
        /// <param name="networkAddress">Сетевой адрес узла</param>
        /// <param name="innerNetworkId">Номер сетевой компоненты на узле</param>
        public NetworkNodeInfo(long networkAddress, short innerNetworkId)
        {
            InnerNetworkId = innerNetworkId;
            NetworkAddress = networkAddress;
            // The address is printed as at least 12 hex digits, so 0x00010002000A becomes
            // "00010002000A". That splits into NetworkNumber 1, CoordinatorNumber 2 and
            // NumberOnCoordinator 10.
            HexNetworkAddress = networkAddress.ToString("X012");
            // The split assumes the address fits in 12 hex digits. A wider value, including any
            // negative one, prints more digits and shifts every group. A group of "8000" or above
            // parses to a negative short, so "FFFF" gives -1.
            NetworkNumber = Int16.Parse(HexNetworkAddress.Substring(0, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
            CoordinatorNumber = Int16.Parse(HexNetworkAddress.Substring(4, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
            NumberOnCoordinator = Int16.Parse(HexNetworkAddress.Substring(8, 4), System.Globalization.NumberStyles.AllowHexSpecifier);
        }

        /// <summary>
        /// Номер узла координатора в системе
        /// </summary>
        public short CoordinatorNumber
        {
            get;
            private set;
        }
        /// <summary>
        /// Номера узла в 16-ричном виде
        /// </summary>
        public string HexNetworkAddress
        {
            get;
            private set;
        }
        /// <summary>
        /// Внутренний номер терминального узла
        /// </summary>
        public Int16 InnerNetworkId
        {
            get;
            private set;
        }
        /// <summary>
        /// Сетевой адрес 
        /// </summary>
        public Int64 NetworkAddress
        {
            get;
            private set;
        }
        /// <summary>
        /// Номер сети
        /// </summary>
        public short NetworkNumber
        {
            get;
            private set;
        }
        /// <summary>
        /// Номер узла в сети координатора
        /// </summary>
        public short NumberOnCoordinator
        {
            get;
            private set;
        }
    }
}
