using System;
using System.IO;
using System.Text;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс заголовка "Общий заголовок" 
    /// </summary>
    public class CommonHeader : HeaderBase
    {
        /// <summary>
        /// Номер прикладной функции по умолчанию
        /// </summary>
        public const byte ApliedTaskNumber = 4;

        /// <summary>
        ///  Длина общего заголовка в байтах 
        /// </summary>
        public const short CommonHeaderLength = 19;

        /// <summary>
        /// Управляющий байт 
        /// </summary>
        public const string ManagingByteFieldName = "УП";

        /// <summary>
        /// Тип прикладного конверта 
        /// </summary>
        public const string AppliedEnvelopeTypeFieldName = "ТПК";

        /// <summary>
        /// Длина заголовка для терминального узла 
        /// </summary>
        public const string PrivateHeaderLengthFieldName = "ДЧЗ";

        /// <summary>
        ///  Признак использования ЭП клиентом 
        /// </summary>
        public const string CryptoSignFieldName = "ПШ";

        /// <summary>
        ///  Признак приоритета конверта при передаче 
        /// </summary>
        public const string PriorityFieldName = "ПРТ";

        /// <summary>
        /// Сетевой адрес объекта-отправителя в сети передачи данных в системе «Лимфа» 
        /// </summary>
        public const string NetworkAddressFieldName = "САО";

        /// <summary>
        /// Внутренний номер объекта-отправителя в сети передачи данных в системе «Лимфа» 
        /// </summary>
        public const string NetworkIdentifierFieldName = "СИО";

        /// <summary>
        /// Коллективный идентификатор объектов-адресатов 
        /// </summary>
        public const string CollectiveIdentifierFieldName = "ИКО";

        /// <summary>
        /// Номер прикладной функции прикладного процесса верхнего уровня 
        /// </summary>
        public const string AppliedTaskNumberFieldName = "НПЗО";

        /// <summary>
        /// Признак наличия шифрования на стороне клиента
        /// </summary>
        private const byte ClientEncryptionFlag = 2;

        /// <summary>
        /// Признак формирования конверта с флагом коллективности
        /// </summary>
        private const short CollectiveIdentifier = 0;

        /// <summary>
        /// Признак срочности конверта
        /// </summary>
        private const byte Priority = 220;
        
        /// <summary>
        /// Конструктор класса "CommonHeader"
        /// </summary>
        /// <param name="appliedEnvelopeCommandType">Тип конверта, который указан в общем заголовке</param>
        public CommonHeader(EnvelopeCommandType appliedEnvelopeCommandType = EnvelopeCommandType.SendFiles)
        {
            Fields.Add(new HeaderField { Name = ManagingByteFieldName, Value = new byte[1] });
            Fields.Add(new HeaderField { Name = AppliedEnvelopeTypeFieldName, Value = new byte[1] { (byte)appliedEnvelopeCommandType } });
            Fields.Add(new HeaderField { Name = PrivateHeaderLengthFieldName, Value = BitConverter.GetBytes(PrivateHeader.HeaderLength) });
            Fields.Add(new HeaderField { Name = CryptoSignFieldName, Value = new byte[1] { ClientEncryptionFlag } });
            Fields.Add(new HeaderField { Name = PriorityFieldName, Value = new byte[1] { Priority } });
            Fields.Add(new HeaderField { Name = NetworkAddressFieldName, Value = new byte[8] });
            Fields.Add(new HeaderField { Name = NetworkIdentifierFieldName, Value = new byte[2] });
            Fields.Add(new HeaderField { Name = CollectiveIdentifierFieldName, Value = BitConverter.GetBytes(CollectiveIdentifier) });
            Fields.Add(new HeaderField { Name = AppliedTaskNumberFieldName, Value = new byte[1] { ApliedTaskNumber } });
        }

        /// <summary>
        /// Конструктор класса "CommonHeader"
        /// </summary>
        /// <param name="senderNodeInfo">Информация об узле, с которого отправляется конверт</param>
        /// <param name="envelopeCommandType">Тип конверта, который указан в общем заголовке</param>
        public CommonHeader(Envelopes.EnvelopeBuilder.NetworkNodeInfo senderNodeInfo, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SendFiles)
            : this(envelopeCommandType)
        {
            SetProperty(NetworkAddressFieldName, senderNodeInfo.NetworkAddress);
            SetProperty(NetworkIdentifierFieldName, senderNodeInfo.InnerNetworkId);
        }

        /// <summary>
        /// Конструктор класса "CommonHeader"
        /// </summary>
        public CommonHeader(Stream stream)
            : this(EnvelopeCommandType.SendFiles)
        {
            LoadFromStream(stream);
        }
    }
}
