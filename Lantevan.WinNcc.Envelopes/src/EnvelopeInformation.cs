using System.Collections.Generic;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Holds an envelope name together with the details of its private headers.
    /// </summary>
    public class EnvelopeInformation
    {
        /// <summary>
        /// Конструктор класса "EnvelopeInformation"
        /// </summary>
        /// <param name="name">Имя, переданное при создании управляющего конверта</param>
        /// <param name="privateHeaderInformation">Коллекция, содержащая информацию о заголовках сетевых компонент</param>
        public EnvelopeInformation(string name, IEnumerable<EnvelopePrivateHeader> privateHeaderInformation)
        {
            Name = name;
            // The collection is kept as passed, not copied. Envelope.GetEnvelopeInformation passes
            // an array built at call time.
            PrivateHeaderInformation = privateHeaderInformation;
        }

        /// <summary>
        /// Имя, переданное при создании управляющего конверта
        /// </summary>
        public string Name
        {
            get;
            private set;
        }
        /// <summary>
        /// Коллекция, содержащая информацию о заголовках сетевых компонент
        /// </summary>
        public IEnumerable<EnvelopePrivateHeader> PrivateHeaderInformation
        {
            get;
            private set;
        }
    }
}
