namespace Lantevan.WinNcc.Envelopes
{
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts;

    /// <summary>
    ///     Сведения о конверте приема.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ReceiptEnvelopeInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceiptEnvelopeInformation" /> class.
        /// </summary>
        /// <param name="requestEnvelopeName">
        /// Название запроса.
        /// </param>
        /// <param name="envelopeKind">
        /// Вид конверта.
        /// </param>
        /// <param name="envelopeCommandType">
        /// Тип команды.
        /// </param>
        /// <param name="appliedTaskNumber">
        /// Уникальный номер задачи.
        /// </param>
        /// <param name="senderAddress">
        /// Адрес отправителя.
        /// </param>
        /// <param name="innerNetworkIdentifier">
        /// Внутренний идентификатор.
        /// </param>
        /// <param name="transportEnvelopeName">
        /// Транспортный конверт сетевого уровня.
        /// </param>
        public ReceiptEnvelopeInformation(string requestEnvelopeName, EnvelopeKind envelopeKind, EnvelopeCommandType envelopeCommandType, AppliedTaskNumber appliedTaskNumber, long senderAddress, int innerNetworkIdentifier, string transportEnvelopeName)
        {
            this.RequestEnvelopeName = requestEnvelopeName;
            this.TransportEnvelopeName = transportEnvelopeName;
            this.EnvelopeKind = envelopeKind;
            this.EnvelopeCommandType = envelopeCommandType;
            this.AppliedTaskNumber = appliedTaskNumber;
            this.SenderAddress = senderAddress;
            this.InnerNetworkIdentifier = innerNetworkIdentifier;
        }

        /// <summary>
        /// Gets уникальный номер задачи.
        /// </summary>
        [DataMember]
        public AppliedTaskNumber AppliedTaskNumber { get; private set; }

        /// <summary>
        /// Gets тип команды.
        /// </summary>
        [DataMember]
        public EnvelopeCommandType EnvelopeCommandType { get; private set; }

        /// <summary>
        /// Gets вид конверта.
        /// </summary>
        [DataMember]
        public EnvelopeKind EnvelopeKind { get; private set; }

        /// <summary>
        /// Gets Внутренний идентификатор узла сети, от которого получен конверт.
        /// </summary>
        [DataMember]
        public int InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Gets название запроса.
        /// </summary>
        [DataMember]
        public string RequestEnvelopeName { get; private set; }

        /// <summary>
        /// Gets адрес отправителя.
        /// </summary>
        [DataMember]
        public long SenderAddress { get; private set; }

        /// <summary>
        /// Gets транспортный конверт сетевого уровня.
        /// </summary>
        [DataMember]
        public string TransportEnvelopeName { get; private set; }

        /// <summary>
        /// Converts the information of the receipt envelope into a string.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        public override string ToString()
        {
            // Formatted with the current culture. Sender is shown as at least eight hex digits,
            // and AppliedTask is cast to ushort, so values above 0xFFFF are truncated; Kind and
            // Command are cast to byte, so members above 255 wrap. For a sender of 255 the text
            // reads "Sender:[000000FF]". InnerNetworkIdentifier and TransportEnvelopeName are not
            // included.
            return string.Format(
                "Name:[{0}],Kind:[{1}],Command:[{2}],Sender:[{3:X8}],AppliedTask:[{4:X4}]",
                this.RequestEnvelopeName,
                (byte)this.EnvelopeKind,
                (byte)this.EnvelopeCommandType,
                this.SenderAddress,
                (ushort)this.AppliedTaskNumber);
        }
    }
}
