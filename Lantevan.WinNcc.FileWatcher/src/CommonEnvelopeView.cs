namespace Lantevan.WinNcc.FileWatcher
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Envelopes;

    /// <summary>
    /// Представление конверта: поля его заголовков, нужные для анализа
    /// </summary>
    /// <typeparam name="T">тип конверта</typeparam>
    public class CommonEnvelopeView<T>
        where T : Envelope
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommonEnvelopeView{T}"/> class.
        /// </summary>
        /// <param name="envelope">конверт</param>
        public CommonEnvelopeView(T envelope)
        {
            this.Envelope = envelope;
            this.Kind = (EnvelopeKind)envelope.InitialHeader[InitialHeader.EnvelopeTypeField][0];
            this.AppliedEnvelopeCommandType = (EnvelopeCommandType)envelope.CommonHeader[CommonHeader.AppliedEnvelopeTypeFieldName][0];
            this.Sender = new EnvelopeViewNodeInfo(
                (AppliedTaskNumber)envelope.CommonHeader[CommonHeader.AppliedTaskNumberFieldName][0],
                BitConverter.ToInt64(envelope.CommonHeader[CommonHeader.NetworkAddressFieldName], 0));
            this.Receivers = envelope.PrivateHeaders.PrivateHeaders
                .Select(header => new EnvelopeViewNodeInfo(
                    (AppliedTaskNumber)header[PrivateHeader.RecipientAppliedTaskNumber][0],
                    BitConverter.ToInt64(header[PrivateHeader.NetworkAddress], 0)))
                .ToArray();
        }

        /// <summary>
        /// Gets конверт
        /// </summary>
        public T Envelope { get; private set; }

        /// <summary>
        /// Gets тип конверта
        /// </summary>
        public EnvelopeKind Kind { get; private set; }

        /// <summary>
        /// Gets тип прикладного конверта
        /// </summary>
        public EnvelopeCommandType AppliedEnvelopeCommandType { get; private set; }

        /// <summary>
        /// Gets отправитель
        /// </summary>
        public EnvelopeViewNodeInfo Sender { get; private set; }

        /// <summary>
        /// Gets получатели (по частным заголовкам)
        /// </summary>
        public IEnumerable<EnvelopeViewNodeInfo> Receivers { get; private set; }

        /// <summary>
        /// Gets количество получателей
        /// </summary>
        public int ReceiversCount
        {
            get { return this.Receivers.Count(); }
        }
    }
}
