using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Представляет контейнер заголовков для многоадресной рассылки
    /// </summary>
    public sealed class PrivateHeaderContainer : HeaderBase
    {
        #region Константы

        /// <summary>
        /// This count is used only until a constructor sets the real number of headers.
        /// </summary>
        private const int DefaultPrivateHeadersCount = 1;

        #endregion

        #region Поля

        /// <summary>
        /// Количество частных заголовков в контейнере
        /// </summary>
        private readonly int headersCount = DefaultPrivateHeadersCount;

        /// <summary>
        /// Массив заголовков
        /// </summary>
        private HeaderBase[] privateHeaders = new HeaderBase[DefaultPrivateHeadersCount];

        #endregion

        #region Свойства

        /// <summary>
        /// Получает массив заголовков
        /// </summary>
        public HeaderBase[] PrivateHeaders
        {
            get { return privateHeaders; }
        }

        /// <summary>
        /// Возвращает размер заголовка в байтах
        /// </summary>
        public override Int32 Size
        {
            // This is the sum of the nested header sizes, so an empty container reports 0.
            get { return privateHeaders.Sum(header => header.Size); }
        }

        #endregion

        #region Конструктор

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="recipientsNodesInfo">Адрес узла-получателя, для которого формируется контейнер</param>
        /// <param name="envelopeName">Полное имя отправленного конверта</param>
        public PrivateHeaderContainer(IEnumerable<EnvelopeBuilder.NetworkNodeInfo> recipientsNodesInfo, string envelopeName)
        {
            // Count(), FirstOrDefault() and Select() each enumerate the sequence again. Only a
            // lone recipient keeps envelopeName.
            if (recipientsNodesInfo.Count() == 1)
            {
                privateHeaders = new[] { new PrivateHeader(recipientsNodesInfo.FirstOrDefault(), envelopeName) };
            }
            else
            {
                // With several recipients, each header gets its own freshly generated name. An
                // empty sequence also lands here and gives an empty array.
                privateHeaders = recipientsNodesInfo.Select(address => new PrivateHeader(address, EnvelopeBuilder.EnvelopeHelper.CreateUniqueEnvelopeName())).ToArray();
            }

            // The count follows the array actually built, so writing and comparing see the same
            // number.
            headersCount = privateHeaders.Length;
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        /// <param name="headersCount">Количество частных заголовков в контейнере</param>
        public PrivateHeaderContainer(Stream stream, int headersCount)
        {
            // This must be assigned before LoadFromStream, which uses it to size the array and
            // count reads.
            this.headersCount = headersCount;
            LoadFromStream(stream);
        }

        #endregion

        #region Публичные методы

        /// <summary>
        /// Загружает объект из потока
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        public override void LoadFromStream(Stream stream)
        {
            // инициализируем массив, поскольку в заголовках конвертов его размер с заголовок может отличаться
            privateHeaders = new HeaderBase[headersCount];

            // создаем необходимое количество заголовков
            for (var i = 0; i < headersCount; i++)
            {
                // Each header reads its bytes straight after the previous one, so headers must
                // appear consecutively in the stream.
                privateHeaders[i] = new PrivateHeader(stream);
            }
        }

        /// <summary>
        /// Записывает объект в поток
        /// </summary>
        /// <param name="stream">Поток, в который будет записан заголовок</param>
        public override void WriteToStream(Stream stream)
        {
            // Headers are written in array order, the same order LoadFromStream reads them back.
            foreach (var header in privateHeaders)
            {
                header.WriteToStream(stream);
            }
        }

        #endregion

        #region Защищанные методы

        /// <summary>
        /// Определяет значение, показывающее, равен ли указанный объект данному экземпляру
        /// </summary>
        /// <param name="obj">Объект, с которым требуется сравнить данный экземпляр</param>
        /// <returns>Истина, если равно, иначе ложь</returns>
        protected override Boolean IsEqualsTo(Object obj)
        {
            var targetObject = obj as PrivateHeaderContainer;
            if (targetObject == null)
            {
                return false;
            }

            // Checking the lengths first keeps the indexed lookup below within the bounds of the
            // other array.
            if (privateHeaders.Length != targetObject.privateHeaders.Length)
            {
                return false;
            }

            // The comparison is position by position, so the same headers in a different order are
            // not equal.
            var privateHeadersComparision = !privateHeaders.Where((t, i) =>
                    !t.Equals(targetObject.privateHeaders[i])).Any();

            return privateHeadersComparision;
        }

        #endregion
    }
}
