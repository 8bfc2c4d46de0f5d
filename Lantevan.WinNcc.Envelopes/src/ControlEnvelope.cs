using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;

namespace Lantevan.WinNcc.Envelopes 
{   
    /// <summary>
    /// Класс управляющего конверта. 
    /// </summary>
    public class ControlEnvelope : Envelope
    {
        /// <summary>
        /// Конструктор класса "ControlEnvelope" для создания управляющих конвертов
        /// </summary>
        /// <param name="senderNodeInfo">Информация об узле, с которого отправляется управляющий конверт</param>
        /// <param name="recipientsNodesInfo">Коллекция, содержащая информацию об узлах сети, для которых формируется управляющий конверт</param>
        /// <param name="files">Передаваемые файлы</param>
        /// <param name="envelopeCommandType">Тип конверта (управляющий конверт по умолчанию)</param>
        /// <param name="envelopeName">Имя конверта</param>
        public ControlEnvelope(NetworkNodeInfo senderNodeInfo, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, IDictionary<string, byte[]> files, EnvelopeCommandType envelopeCommandType, string envelopeName)
            : base(senderNodeInfo, envelopeCommandType, envelopeName)
        {
            if(recipientsNodesInfo == null)
            {
                throw new ArgumentNullException("recipientsNodesInfo", Properties.Resources.MustBeSpecifiedNodeForWhichEnvelopeIsFormed);
            }
            
            if (files == null || files.Count == 0)
            {
                throw new ArgumentException(Properties.Resources.NotSpecifiedFilesContainingContentsOfEnvelope, "files");
            }

            envelopeItems[IndexOfInitialHeader] = new InitialHeader(EnvelopeKind.ControlRequest);
            envelopeItems[IndexOfAdditionalHeader] = new AdditionalHeader(recipientsNodesInfo.Count());
            envelopeItems[IndexOfCommonHeader] = new CommonHeader(senderNodeInfo, envelopeCommandType);
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(recipientsNodesInfo, envelopeName);
            envelopeItems[IndexOfEnvelopeBody] = new EnvelopeBody(files,                                
                InitialHeader[Lantevan.WinNcc.Envelopes.InitialHeader.EnvelopeTypeField][0] == (byte) EnvelopeKind.ControlRequest
                || InitialHeader[Lantevan.WinNcc.Envelopes.InitialHeader.EnvelopeTypeField][0] == (byte)EnvelopeKind.ReplyOnControlRequest);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(SinchrosygnalSize);
        }

        /// <summary>
        /// Конструктор класса "ControlEnvelope" для создания конвертов из потоков. 
        /// </summary>
        /// <param name="stream"> Поток, из которого выполняется загрузка конверта </param>
        /// <param name="name">Имя создаваемого конверта</param>
        public ControlEnvelope(Stream stream, string name)
            : base(stream)
        {
        }

        /// <summary>
        /// Загружает конверт из потока
        /// </summary>
        /// <param name="stream">Поток, из которого производится заполнение полей конверта</param>
        public override void LoadFromStream(Stream stream)
        {
            envelopeItems[IndexOfInitialHeader] = new InitialHeader(stream);           
            envelopeItems[IndexOfAdditionalHeader] = new AdditionalHeader(stream);
            envelopeItems[IndexOfCommonHeader] = new CommonHeader(stream);
            envelopeItems[IndexOfPrivateHeader] = new PrivateHeaderContainer(stream, BitConverter.ToInt32(AdditionalHeader[Lantevan.WinNcc.Envelopes.AdditionalHeader.NumberOfReceiversName], 0));
            var isControlBit = InitialHeader[Lantevan.WinNcc.Envelopes.InitialHeader.EnvelopeTypeField][0] == (byte) EnvelopeKind.ControlRequest
                               || InitialHeader[Lantevan.WinNcc.Envelopes.InitialHeader.EnvelopeTypeField][0] == (byte)EnvelopeKind.ReplyOnControlRequest;
            envelopeItems[IndexOfEnvelopeBody] = new EnvelopeBody(stream, isControlBit);
            envelopeItems[IndexOfMessageAuthenticationCode] = new EmptyHeader(stream, MessageAuthenticationCodeSize);
            envelopeItems[IndexOfSynchrosignal] = new EmptyHeader(stream, SinchrosygnalSize);
        }  
    }
}
