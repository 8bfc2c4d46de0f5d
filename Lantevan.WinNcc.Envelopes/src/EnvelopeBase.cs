using System;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes
{

    /// <summary>
    /// Обёртка вокруг конвертов, создаваемых на клиенте и доставляемых на сервер и обратно. 
    /// </summary>
    public abstract class EnvelopeBase
    {

        /// <summary>
        /// Контейнер с полями конверта
        /// </summary>
        protected HeaderBase[] envelopeItems;

        /// <summary>
        /// Название конверта. 
        /// </summary>
        public string Name
        {
            get;
            protected set;
        }

        #region public methods

        /// <summary>
        /// Загружает конверт из потока
        /// </summary>
        /// <param name="stream">Поток, из которого производится заполнение полей конверта</param>
        public abstract void LoadFromStream(Stream stream);

        /// <summary>
        /// Определяет равен ли текущий конверт другому конверту
        /// </summary>
        /// <param name="obj"> Объект, для которого производится проверка </param>
        /// <returns>true, если объекты равны, false - в противном случае</returns>
        public override bool Equals(object obj)
        {
            var targetObject = obj as EnvelopeBase;

            // Checking the length first keeps the index-wise comparison below from reading past
            // the end of the other array.
            if (targetObject == null || envelopeItems.Length != targetObject.envelopeItems.Length)
            {
                return false;
            }

            // Slots are compared pairwise in index order. A null slot in this envelope throws
            // rather than returning false.
            return !envelopeItems.Where((t, i) => !t.Equals(targetObject.envelopeItems[i])).Any();
        }

        /// <summary>
        /// Записывает контеёнры конверта в переданный поток
        /// </summary>
        /// <param name="stream">Поток, в который записывается конверт</param>
        public void WriteToStream(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream", Properties.Resources.MustBeSpecifiedStreamInWhichToWriteEnvelope);
            }

            // Any failure is logged and then rethrown with `throw;`, which keeps the original
            // stack trace. Items written before the failure stay in the stream.
            try
            {
                // Items are written in array index order, so the index constants fix their order
                // in the stream.
                foreach (var envelopeItem in envelopeItems)
                {
                    envelopeItem.WriteToStream(stream);
                }
            }
            catch (Exception ex)
            {
                Core.WinNccLogger.WriteError(ex, "SendEnvelopes");
                throw;
            }
        }

        #endregion
    }
}
