using System.Collections.Generic;

namespace Lantevan.WinNcc.Envelopes.EnvelopeBuilder
{
    /// <summary>
    /// Представляет интерфейс построителя конвертов
    /// </summary>
    public interface IEnvelopeBuilder
    {
        /// <summary>
        /// Создает и отправляет конверт квитанции обработки по шаблону
        /// </summary>
        /// <param name="senderNodeInfo">Адрес узла, с которого отправляются конверты</param>
        /// <param name="recipientsNodesInfo">Адреса узлов получателей, для которых формируются конверты</param>
        /// <param name="envelopeCommandType">Тип запроса.</param>
        /// <param name="envelopeName">Имя отправителя ответственного лица за конверт</param>
        /// <param name="envelopeKind">Вид конверта.</param>
        /// <returns>Общая информация об конверте</returns>
        EnvelopeInformation CreateAndSendReceiptEnvelopeFile(NetworkNodeInfo senderNodeInfo, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, string envelopeName, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck, EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket);

        /// <summary>
        /// Создает и отправляет конверт обмена СОК по шаблону
        /// </summary>
        /// <param name="senderNodeInfo">Адрес узла, с которого отправляются конверты</param>
        /// <param name="recipientsNodesInfo">Адреса узлов получателей, для которых формируются конверты</param>
        /// <param name="content">Содержимое, содержащихся в конверте, файлов</param>
        /// <param name="envelopeKind">Вид конверта.</param>
        /// <returns>Общая информация об конверте</returns>
        EnvelopeInformation CreateAndSendSokEnvelopeFile(NetworkNodeInfo senderNodeInfo, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, byte[] content, EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket);

        /// <summary>
        /// Создает и отправляет контрольный конверт по шаблону.
        /// </summary>
        /// <param name="files">Файлы включаемые в конверт переносимые.</param>
        /// <param name="recipientsNodesInfo">Адреса узлов получателей, для которых формируются конверты</param>
        /// <param name="senderNodeInfo">Адрес узла, с которого отправляются конверты</param>
        /// <param name="envelopeCommandType">Тип запроса.</param>
        /// <returns>Общая информация об конверте</returns>
        EnvelopeInformation CreateAndSendControlEnvelopeFile(IDictionary<string, byte[]> files, IEnumerable<NetworkNodeInfo> recipientsNodesInfo, NetworkNodeInfo senderNodeInfo, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SendFiles);

        /// <summary>
        /// Получает путь, где находится каталог транспортного модуля
        /// </summary>
        /// <returns>Полный путь к каталогу транспортного модуля</returns>
        string GetTransportCatalogPath();

        /// <summary>
        /// Записывает конверт в каталог транспортного модуля
        /// </summary>
        /// <param name="envelope">Конверт, который записывается</param>
        /// <param name="envelopeName">Полное имя конверта.</param>
        /// <returns>Текущий файл со сформированными конвертами должен быть отправлен в нужное место (SendEnvelopeFromCurrentOutgoingUncommittedFileTask) - @"transportcatalog\out.1\current.env"</returns>
        string WriteEnvelopeToTransportCatalog(string envelopeName, EnvelopeBase envelope);
    }
}
