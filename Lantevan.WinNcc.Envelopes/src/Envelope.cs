using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Обёртка вокруг конвертов.
    /// </summary>
    public abstract class Envelope : EnvelopeBase
    {
        /// <summary>
        /// Размер кода аутентификации. 
        /// </summary>
        public const int MessageAuthenticationCodeSize = 4;

        /// <summary>
        /// Размер синхросигнала. 
        /// </summary>
        public const int SinchrosygnalSize = 8;

        /// <summary>
        /// Количество допустимых элементов контейнера конверта
        /// </summary>
        protected const int EnvelopeItemsCount = 7;

        /// <summary>
        /// Индекс дополнительного заголовка в контейнере полей конверта.
        /// </summary>
        protected const int IndexOfAdditionalHeader = 1;

        /// <summary>
        /// Индекс общего заголовка в контейнере полей конверта. 
        /// </summary>
        protected const int IndexOfCommonHeader = 2;

        /// <summary>
        /// Индекс тела конверта в контейнере полей конверта. 
        /// </summary>
        protected const int IndexOfEnvelopeBody = 4;

        /// <summary>
        /// Индекс описателя конверта в контейнере полей конверта.
        /// </summary>
        protected const int IndexOfInitialHeader = 0;

        /// <summary>
        /// Индекс кода аутентификации в контейнере полей конверта.
        /// </summary>
        protected const int IndexOfMessageAuthenticationCode = 5;

        /// <summary>
        /// Индекс заголовков сетевых компонент в контейнере полей конверта. 
        /// </summary>
        protected const int IndexOfPrivateHeader = 3;

        /// <summary>
        /// Индекс синхросигнала в контейнере полей конверта. 
        /// </summary>
        protected const int IndexOfSynchrosignal = 6;

        /// <summary>
        /// Конструктор класса "Envelope" для конвертов, формируемых на клиенте или сервере. 
        /// </summary>
        /// <param name="senderNodeInfo">Информация об узле, формирующем конверт</param>
        /// <param name="envelopeCommandType">Тип конверта (управляющий конверт по умолчанию)</param>
        /// <param name="envelopeName">Имя формируемого конверта</param>
        public Envelope(NetworkNodeInfo senderNodeInfo, EnvelopeCommandType envelopeCommandType, string envelopeName)
            : this()
        {
            Name = envelopeName;
            if(senderNodeInfo == null)
            {
                throw new ArgumentNullException("senderNodeInfo", Properties.Resources.MustBeSpecifiedNodeFromWhichYouAreSendingEnvelopes);
            }
        }

        /// <summary>
        /// Конструктор класса "Envelope" для создания конвертов из потоков. 
        /// </summary>
        /// <param name="stream"> Поток, из которого выполняется загрузка конверта </param>
        public Envelope(Stream stream)
            : this()
        {
            // LoadFromStream is abstract, so this calls the derived override before the derived
            // constructor body runs; the override can rely only on envelopeItems, which this() has
            // already allocated.
            LoadFromStream(stream);
        }

        private Envelope()
        {
            // There are seven slots, one per index constant, and all are null until filled. Size,
            // Equals and WriteToStream read every slot, so each must be set before those are used.
            envelopeItems = new HeaderBase[EnvelopeItemsCount];
        }

        #region public properties

        /// <summary>
        /// Дополнительный заголовок конверта. 
        /// </summary>
        public HeaderBase AdditionalHeader
        {
            get
            {
                return envelopeItems[IndexOfAdditionalHeader];
            }
        }

        /// <summary>
        /// Тело конверта. 
        /// </summary>
        public HeaderBase Body
        {
            get
            {
                return envelopeItems[IndexOfEnvelopeBody];
            }
        }

        /// <summary>
        /// Общий заголовок конверта
        /// </summary>
        public HeaderBase CommonHeader
        {
            get
            {
                return envelopeItems[IndexOfCommonHeader];
            }
        }

        /// <summary>
        /// Описатель конверта. 
        /// </summary>
        public HeaderBase InitialHeader
        {
            get
            {
                return envelopeItems[IndexOfInitialHeader];
            }
        }

        /// <summary>
        /// Код аутентификации. 
        /// </summary>
        public HeaderBase MessageAuthenticationCode
        {
            get
            {
                return envelopeItems[IndexOfMessageAuthenticationCode];
            }
        }

        /// <summary>
        /// Заголовки сетевых компонент. 
        /// </summary>
        public PrivateHeaderContainer PrivateHeaders
        {
            get
            {
                // This returns null when the slot holds a header that is not a
                // PrivateHeaderContainer.
                return envelopeItems[IndexOfPrivateHeader]as PrivateHeaderContainer;
            }
        }

        /// <summary>
        /// Размер конверта. 
        /// </summary>
        public int Size
        {
            get
            {
                // This sums every slot, so it throws NullReferenceException while any slot is
                // still null.
                return envelopeItems.Sum(item => item.Size);
            }
        }

        /// <summary>
        /// Заголовок-синхросигнал. 
        /// </summary>
        public HeaderBase Synchrosignal
        {
            get
            {
                return envelopeItems[IndexOfSynchrosignal];
            }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Возвращает информацию о конверте
        /// </summary>
        /// <returns>Информация о конверте</returns>
        public EnvelopeInformation GetEnvelopeInformation()
        {
            // The private header details are built fresh on each call.
            return new EnvelopeInformation(Name, GetPrivateHeadersInformation());
        }

        #endregion

        #region private methods

        /// <summary>
        ///  Возвращает информацию о заголовках сетевых компонент 
        /// </summary>
        /// <returns> Коллекция, содержащая информацию о заголовках сетевых компонент </returns>
        private IEnumerable<EnvelopePrivateHeader> GetPrivateHeadersInformation()
        {
            // Each PrivateHeader must contain the fields "САП" (at least 8 bytes), "Имя" and "СИП"
            // (at least 2 bytes); otherwise the indexer or BitConverter fails. BitConverter reads
            // in machine byte order. The address is printed as at least 12 hex digits, so 0x1A
            // becomes "00000000001A". The name is decoded with code page 866. ToArray takes a
            // snapshot, so later changes to the headers do not alter the returned information.
            return PrivateHeaders.PrivateHeaders.OfType<PrivateHeader>().Select(header => new EnvelopePrivateHeader
            {
                NetworkAdress = BitConverter.ToInt64(header["САП"], 0).ToString("X12"),
                TransportEnvelopeName = Encoding.GetEncoding(866).GetString(header["Имя"]),
                InnerIdentifier = BitConverter.ToInt16(header["СИП"], 0)
            }).ToArray(); ;
        }

        #endregion
    }
}
