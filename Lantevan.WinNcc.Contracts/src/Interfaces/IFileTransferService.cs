using System.ServiceModel;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта операций передачи файлов.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru")]
    public interface IFileTransferService
    {
        /// <summary>
        /// Проверить лицензию
        /// </summary>
        /// <param name="licenseContent"></param>
        /// <returns>Параметры лицензии</returns>
        [OperationContract]
        LicenseInfoAfterCheck CheckLicense(LicenseContent licenseContent);

        /// <summary>
        /// Получить результат проверки лицензии
        /// </summary>
        /// <returns>Содержимое квитанции.</returns>
        [OperationContract]
        LicenseInfoAfterCheck GetLicenseConstraints(LicenseContent licenseContent);

        /// <summary>
        /// Отдает источник данных, соджержимое которого является запрошенным содержимым конверта
        /// </summary>
        /// <param name="request"></param>
        [OperationContract]
        FileStreamData GetEnvelopeRecordContent(EnvelopeRecordContentRequest request);

        /// <summary>
        /// Получить файл экспорта ключей и словарей
        /// </summary>
        /// <param name="request">параметры сети</param>
        /// <returns></returns>
        [OperationContract]
        FileStreamData GetExportFile(NetworkRequest request);

        /// <summary>
        /// Сформировать лицензионный запрос по сети
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Файлы с лицензионными запросами</returns>
        [OperationContract]
        FileStreamDataCollection GetLicenseFile(NetworkRequest request);

        /// <summary>
        /// Сформировать отчет о структуре сети
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        FileStreamData GetNetworkStructureReport();

        /// <summary>
        /// Оповещает сервер о том, что на локальный узел передана квитанция.
        /// </summary>
        /// <param name="information">Информация о прибывшей квитанции.</param>
        [OperationContract]
        void NotifyReceiptArrived(Envelopes.ReceiptEnvelopeInformation information);

        /// <summary>
        /// Обработать файл обновления ПО
        /// </summary>
        /// <returns></returns>
        [OperationContract(IsOneWay = true)]
        void ProcessSoftwareUpdate(SoftwareUpdateFileContainer request);

        /// <summary>
        /// Импорт ключей и словарей
        /// </summary>
        /// <param name="request">параметры файла, транспортного имени и тип импорта</param>
        [OperationContract(IsOneWay = true)]
        void ReceiveImport(NetworkInteractionData request);

        /// <summary>
        /// Обработка пакета входящих данных.
        /// </summary>
        /// <param name="package"></param>
        [OperationContract]
        void ReceiveIncomingPackage(IncomingPackageData package);

        /// <summary>
        /// Обновление лицензии продукта
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract]
        LicenseUpdateResult UpdateLicense(LicenseContent request);
    }
}
