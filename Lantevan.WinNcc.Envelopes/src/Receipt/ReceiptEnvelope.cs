/*
 * Builds a receipt envelope in one of two ways: from a sender, its recipients and the name of the
 * envelope being acknowledged, or by reading one back from a stream. Both paths fill the inherited
 * envelopeItems slots with the same parts in the same order: the initial, additional, common and
 * private headers, the receipt body, then two trailing blocks of fixed size. Reading depends on
 * that order, because the number of private headers is taken from the additional header read just
 * before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes.Receipt
{
    /// <summary>
    /// Класс конверта-квитанции.
    /// </summary>
    public class ReceiptEnvelope : Envelope
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="senderNodeInfo">Адрес узла, с которого отправляются конверты</param>
        /// <param name="recipientsNodesInfo">Адреса узлов получателей, для которых формируются конверты</param>
        /// <param name="sourceEnvelopeName">Полное имя исходного конверта.</param>
        /// <param name="envelopeName">Имя отправителя ответственного лица за конверт</param>
        /// <param name="envelopeCommandType">Тип запроса.</param>
        /// <param name="envelopeKind">Вид квитанции.</param>
        public ReceiptEnvelope(EnvelopeBuilder.NetworkNodeInfo senderNodeInfo,
            IEnumerable<EnvelopeBuilder.NetworkNodeInfo> recipientsNodesInfo,
            string sourceEnvelopeName,
            string envelopeName,
            EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck,
            EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket)
            : base(senderNodeInfo, envelopeCommandType, envelopeName)
        {
            // This check runs before Count() is called on the recipients below.
            if (recipientsNodesInfo == null)
            {
                throw new ArgumentNullException("recipientsNodesInfo", Properties.Resources.MustBeSpecifiedNodeForWhichEnvelopeIsFormed);
            }

            // Names that are only whitespace are rejected too, and they also raise
            // ArgumentNullException.
            if (String.IsNullOrWhiteSpace(envelopeName))
            {
                throw new ArgumentNullException("envelopeName", Properties.Resources.InvalidUsernameEnvelope);
            }

            envelopeItems[IndexOfInitialHeader] = new InitialHeader(envelopeKind);
            // LoadFromStream later uses the recipient count stored here to know how many private
            // headers to read.
            envelopeItems[IndexOfAdditionalHeader] = new AdditionalHeader(recipientsNodesInfo.Count());
            envelopeItems[IndexOfCommonHeader] = new CommonHeader(senderNodeInfo, envelopeCommandType);
            // With exactly one recipient, its private header carries envelopeName. With several,
            // each header gets a freshly generated unique name instead.
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(recipientsNodesInfo, envelopeName);
            // The body holds the acknowledged envelope's name, preceded by its length in a single
            // byte.
            envelopeItems[IndexOfEnvelopeBody] = new ReceiptBody(sourceEnvelopeName);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(SinchrosygnalSize);
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="stream">Поток с конвертом</param>
        /// <param name="envelopeName">Полное имя конверта.</param>
        public ReceiptEnvelope(Stream stream, string envelopeName)
            : base(stream)
        {
        }

        /// <summary>
        /// Загружает объект из потока
        /// </summary>
        /// <param name="stream">Поток, из которого происходит чтение</param>
        public override void LoadFromStream(Stream stream)
        {
            envelopeItems[IndexOfInitialHeader] = new InitialHeader(stream);
            envelopeItems[IndexOfAdditionalHeader] = new AdditionalHeader(stream);
            envelopeItems[IndexOfCommonHeader] = new CommonHeader(stream);
            // NA is decoded as a 32-bit integer from its first four bytes. For example, a value of
            // 3 makes the container read three consecutive private headers from the stream.
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(stream, BitConverter.ToInt32(AdditionalHeader["NA"], 0));
            // ReceiptBody reads one length byte, then that many bytes of the name.
            envelopeItems[IndexOfEnvelopeBody] = new ReceiptBody(stream);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(stream, MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(stream, SinchrosygnalSize);
        }
    }
}
