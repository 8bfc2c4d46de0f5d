using System.Collections.Generic;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Envelopes.Receipt;
using Lantevan.WinNcc.Envelopes.Sok;
using Lantevan.WinNcc.NativeInterop;

namespace Lantevan.WinNcc.Envelopes.EnvelopeBuilder {

    /// <summary>
    /// Реализация сервиса для создания конвертов
    /// </summary>
    public class EnvelopeBuilderBase : IEnvelopeBuilder {

        #region Управляющий
        /// <summary>
        /// Метод для формирования управляющего конверта
        /// </summary>
        /// <param name="files">Коллекция, содержащая имена и содержимое передаваемых файлов</param>
        /// <param name="recipientsNodesInfo">Коллекция, содержащая информацию об узлах сети, для которых формируется управляющий конверт</param>
        /// <param name="senderNodeInfo">Информация об узле, с которого отправляется управляющий конверт</param>
        /// <param name="envelopeCommandType">Тип команды, выполняемой получателем</param>
        /// <returns>Информация о конверте.</returns>
        public EnvelopeInformation CreateAndSendControlEnvelopeFile(IDictionary<string, byte[]> files, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, NetworkNodeInfo senderNodeInfo, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SendFiles) {
            
            string envelopeName = EnvelopeHelper.CreateUniqueEnvelopeName();
            WinNccLogger.WriteDebug(string.Format("Создано имя конверта:{0}", envelopeName), "SendEnvelopes");
            ControlEnvelope envelope = new ControlEnvelope(senderNodeInfo, recipientsNodesInfo, files, envelopeCommandType, envelopeName);
            WinNccLogger.WriteDebug("Сформирован управляющий конверт", "SendEnvelopes");
            WriteEnvelopeToTransportCatalog(envelopeName, envelope);
            return envelope.GetEnvelopeInformation();
        }
        #endregion

        #region Квитанция
        /// <summary>
        /// Создает и записывает в транспортный каталог файл-квитанцию.
        /// </summary>
        /// <param name="senderNodeInfo">Информация, о конечном получателе конверта.</param>
        /// <param name="recipientsNodesInfo">Получатели конверта, если используется формирование конверта для 
        /// разовой передачи на стороне Сервера, то указывается информация про Связист, из которого получен запрос на разовую передачу.</param>
        /// <param name="envelopeName">Имя конверта</param>
        /// <param name="envelopeCommandType">Тип команды, выполняемой получателем. (по умолчанию - квитанция)</param>
        /// <param name="envelopeKind">Флаг, показывающий, что получателем конверта является абонент (по умолчанию), либо связист</param>
        /// <returns>Информация о конверте.</returns>
        public EnvelopeInformation CreateAndSendReceiptEnvelopeFile(NetworkNodeInfo senderNodeInfo, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, string envelopeName, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck, EnvelopeKind envelopeKind = EnvelopeKind.AppliedEnvelope) {
            string receiptEnvelopeName = EnvelopeHelper.CreateUniqueEnvelopeName();
            var envelope = new ReceiptEnvelope(senderNodeInfo, recipientsNodesInfo, envelopeName, receiptEnvelopeName, envelopeCommandType,
                                                                                                                                                              envelopeKind);
            WriteEnvelopeToTransportCatalog(receiptEnvelopeName, envelope);
            return envelope.GetEnvelopeInformation();
        }
        #endregion

        #region Образ СОК

        public EnvelopeInformation CreateAndSendSokEnvelopeFile(NetworkNodeInfo senderNodeInfo, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, byte[] content, EnvelopeKind envelopeKind = EnvelopeKind.AppliedEnvelope) {
            string envelopeName = EnvelopeHelper.CreateUniqueEnvelopeName();
            var envelope= new SokEnvelope(senderNodeInfo, recipientsNodesInfo, envelopeName, content, envelopeName, envelopeKind);
            WriteEnvelopeToTransportCatalog(envelopeName, envelope);
            return envelope.GetEnvelopeInformation();
        }
        #endregion


        #region service methods

        public virtual string GetTransportCatalogPath() {
            return TransportCatalogManager.GetOutputTransportCatalogPath();
        }

        /// <summary>
        /// Записывает конверт в транспортный каталог
        /// </summary>
        /// <param name="envelopeName">Имя конверта</param>
        /// <param name="envelope">Конверт</param>
        public virtual string WriteEnvelopeToTransportCatalog(string envelopeName, EnvelopeBase envelope) {
            string path = GetTransportCatalogPath();
            WinNccLogger.WriteDebug(string.Format("Получен путь транспортного каталога:'{0}'", path ), "SendEnvelopes");
            string envelopeFullFileName = Path.Combine(path, envelopeName);
            using (var fileStream = new FileStream(envelopeFullFileName, FileMode.Create)) {
                envelope.WriteToStream(fileStream);
            }
            WinNccLogger.WriteDebug("Управляющий конверт записан в транспортный каталог", "SendEnvelopes");
            return envelopeFullFileName;
        }

        #endregion

    }

}
