using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Lantevan.WinNcc.Envelopes.Sok
{
    /// <summary>
    /// Представляет класс конверта обмена СОК.
    /// </summary>
    public class SokEnvelope : Envelope
    {
        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="senderNodeInfo">Адрес узла, с которого отправляются конверты</param>
        /// <param name="recipientsNodesInfo">Адреса узлов получателей, для которых формируются конверты</param>
        /// <param name="fileName">Имя файла</param>
        /// <param name="content">Содержимое файла</param>
        /// <param name="envelopeName">Имя отправителя ответственного лица за конверт</param>
        /// <param name="envelopeKind">Вид конверта.</param>
        public SokEnvelope(EnvelopeBuilder.NetworkNodeInfo senderNodeInfo, 
            IEnumerable<EnvelopeBuilder.NetworkNodeInfo> recipientsNodesInfo, 
            string fileName, 
            Byte[] content, 
            string envelopeName, 
            EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket)
            : base(senderNodeInfo, EnvelopeCommandType.SokFileAnswer, envelopeName)
        {
            if (recipientsNodesInfo == null)
            {
                throw new ArgumentNullException("recipientsNodesInfo", Properties.Resources.MustBeSpecifiedNodeForWhichEnvelopeIsFormed);
            }

            envelopeItems[IndexOfInitialHeader] = new InitialHeader(envelopeKind);
            envelopeItems[IndexOfAdditionalHeader] = new AdditionalHeader(recipientsNodesInfo.Count());
            envelopeItems[IndexOfCommonHeader] = new CommonHeader(senderNodeInfo, EnvelopeCommandType.SokFileAnswer);
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(recipientsNodesInfo, envelopeName);
            envelopeItems[IndexOfEnvelopeBody] = new SokBody(fileName, content, 0);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(SinchrosygnalSize);
        }

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="stream">Поток с конвертом</param>
        /// <param name="envelopeName">Полное имя конверта.</param>
        public SokEnvelope(Stream stream, string envelopeName)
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
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(stream, BitConverter.ToInt32(AdditionalHeader["NA"], 0));
            envelopeItems[IndexOfEnvelopeBody] = new SokBody(stream);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(stream, MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(stream, SinchrosygnalSize);
        }
    }
}
