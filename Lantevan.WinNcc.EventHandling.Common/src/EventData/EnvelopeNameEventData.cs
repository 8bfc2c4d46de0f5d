using System.Runtime.Serialization;

namespace Lantevan.WinNcc.EventHandling.Common.EventData
{
    /// <summary>
    /// Represents during registration certificates createing.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class EnvelopeNameEventData : BaseEventData
    {
        /// <summary>
        /// The file name is passed to the base constructor as well as stored, so it also serves as
        /// the base message.
        /// </summary>
        public EnvelopeNameEventData(string envelopeFileName)
            : base(envelopeFileName)
        {
            EnvelopeFileName = envelopeFileName;
        }

        /// <summary>
        /// Gets the name of the envelope file.
        /// </summary>
        [DataMember]
        public string EnvelopeFileName { get; private set; }
    }
}
