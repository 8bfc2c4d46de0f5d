using System;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Класс, описывающий частный заголовок
    /// </summary>
    public class PrivateHeader : HeaderBase
    {

        #region Константы

        /// <summary>
        /// Имя поля, содержащего полную длину заголовка
        /// </summary>
        public const string Length = @"Длина";

        /// <summary>
        /// Имя поля, содержащего ФИО отправителя (ответственного лица)
        /// </summary>
        public const string Name = @"Имя";

        /// <summary>
        /// Имя поля, содержащего тип коллектива отправителя
        /// </summary>
        public const string SenderCollectiveType = @"ТКО";

        /// <summary>
        /// Имя поля, содержащего сетевой адрес получателя
        /// </summary>
        public const string NetworkAddress = @"САП";

        /// <summary>
        /// Имя поля, содержащего сетевой идентификатор получателя
        /// </summary>
        public const string NetworkIdentifier = @"СИП";

        /// <summary>
        /// Имя поля, содержащего тип коллектива получателя
        /// </summary>
        public const string RecipientCollectiveType = @"ТКП";

        /// <summary>
        /// Имя поля, содержащего номер прикладной задачи получателя
        /// </summary>
        public const string RecipientAppliedTaskNumber = @"НПЗП";

        /// <summary>
        /// Номер прикладной задачи получателя по умолчанию
        /// </summary>
        public const Byte AppliedTaskNumber = 4;

        /// <summary>
        /// Имя поля, содержащего ФИО (ответственного лица) получателя
        /// </summary>
        public const string Whom = @"КЛ";

        /// <summary>
        /// Имя поля, содержащего случайный ключ
        /// </summary>
        public const string RandomKey = @"СК";

        /// <summary>
        /// Имя поля, содержащего пакет синхронизации ключей
        /// </summary>
        public const string KeySyncPacket = @"СПК";

        /// <summary>
        /// Имя поля, содержащего имитовставку
        /// </summary>
        public const string Imito = @"ИЧЗ";

        /// <summary>
        /// Имя поля, содержащего примечание
        /// </summary>
        public const string Annotation = @"А";

        /// <summary>
        /// Длина частного заголовка
        /// </summary>
        public const Int16 HeaderLength = 77;

        #endregion Константы

        #region Конструкторы

        /// <summary>
        /// Конструктор класса
        /// </summary>
        public PrivateHeader()
        {
            // The order of the fields fixes the header layout. They are zero-filled until set,
            // except for the task number.
            Fields.Add(new HeaderField { Name = Length, Value = new Byte[2] });
            Fields.Add(new HeaderField { Name = Name, Value = new Byte[12] });
            Fields.Add(new HeaderField { Name = SenderCollectiveType, Value = new Byte[2] });
            Fields.Add(new HeaderField { Name = NetworkAddress, Value = new Byte[8] });
            Fields.Add(new HeaderField { Name = NetworkIdentifier, Value = new Byte[2] });
            Fields.Add(new HeaderField { Name = RecipientCollectiveType, Value = new Byte[2] });
            // The recipient's task number starts at AppliedTaskNumber (4) rather than zero.
            Fields.Add(new HeaderField { Name = RecipientAppliedTaskNumber, Value = new Byte[] { AppliedTaskNumber } });
            Fields.Add(new HeaderField { Name = Whom, Value = new Byte[2] });
            Fields.Add(new HeaderField { Name = RandomKey, Value = new Byte[36] });
            Fields.Add(new HeaderField { Name = KeySyncPacket, Value = new Byte[8] });
            Fields.Add(new HeaderField { Name = Imito, Value = new Byte[4] });

            // Length counts every field except itself: 12+2+8+2+2+1+2+36+8+4 = 77, which equals
            // HeaderLength. BitConverter writes the Int16 in platform byte order.
            this[Length] = BitConverter.GetBytes((Int16) (Fields.Where(field => field.Name != Length).Select(field => field.Value.Length).Sum()));
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="recipientNodeInfo">Адрес узла-получателя, для которого формируется конверт</param>
        /// <param name="name">ФИО ответственного лица, связанного с этим конвертом</param>
        public PrivateHeader(EnvelopeBuilder.NetworkNodeInfo recipientNodeInfo, String name)
            : this()
        {
            // this() has already created every field at its fixed size, so these values fill
            // existing slots.
            var networkAddress = recipientNodeInfo.NetworkAddress;
            SetProperty(NetworkAddress, networkAddress);
            SetProperty(NetworkIdentifier, recipientNodeInfo.InnerNetworkId);
            SetProperty(Name, name);
        }

        /// <summary>
        /// Загружает объект из потока, потоком должен быть файл с конвертом
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        public PrivateHeader(Stream stream) : this()
        {
            // this() builds the field layout first, so LoadFromStream has a field of known size to
            // fill for each entry.
            LoadFromStream(stream);
        }

        #endregion Конструкторы

    }
}
