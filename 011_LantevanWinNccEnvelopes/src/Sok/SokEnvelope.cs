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

            envelopeItems[0] = new InitialHeader(envelopeKind);
            envelopeItems[1] = new AdditionalHeader(recipientsNodesInfo.Count());
            envelopeItems[2] = new CommonHeader(senderNodeInfo, EnvelopeCommandType.SokFileAnswer);
            envelopeItems[3] = new PrivateHeaderContainer(recipientsNodesInfo, envelopeName);
            envelopeItems[4] = new SokBody(fileName, content, (Byte)0);
            envelopeItems[5] = new EmptyHeader(4);
            envelopeItems[6] = new EmptyHeader(8);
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
            envelopeItems[0] = new InitialHeader(stream);
            envelopeItems[1] = new AdditionalHeader(stream);
            envelopeItems[2] = new CommonHeader(stream);
            envelopeItems[3] = new PrivateHeaderContainer(stream, BitConverter.ToInt32(AdditionalHeader["NA"], 0));
            envelopeItems[4] = new SokBody(stream);
            envelopeItems[5] = new EmptyHeader(stream, 4);
            envelopeItems[6] = new EmptyHeader(stream, 8);
        }
    }
}
