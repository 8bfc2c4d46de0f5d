using System.Collections.Generic;
using System.ServiceModel;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Интерфейс контракта для сервиса взаимодействия с защищенной сетью.
    /// </summary>
    [ServiceContract(Namespace = "http://winncc.lantevan.ru", SessionMode = SessionMode.Required)]
    public interface INetworkInteractionService
    {
        /// <summary>
        /// Получает изменения во входящем импорте.
        /// </summary>
        [OperationContract]
        IEnumerable<ImportOperationDto> GetChangesInImport(int trustedNetworkNumber, LoadType loadType);

        /// <summary>
        /// Обрабатывает оповещение об успешном формировании экспорта.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void NotifyExportSaved(int networkNumber);

        /// <summary>
        /// Проверяет наличие необработанного импорта.
        /// </summary>
        [OperationContract]
        bool NotProcessedImportExists(List<int> networkIds);

        /// <summary>
        /// Обрабатывает формирование экспорта на клиенте для выбранной сети.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProcessExportForNetwork(NetworkExportRequest request, ExportOperationType operationType);

        /// <summary>
        /// Обрабатывает импорт данных о сети и об объектах, находящихся в ней.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProcessImport(ProcessImportRequest request);
        
        /// <summary>
        /// Обрабатывает формирование первичного экспорта на клиенте для выбранной сети.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProcessInitialExportForNetwork(InitialNetworkExportRequest request);

        /// <summary>
        /// Обрабатывает первичный импорт.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void ProcessInitialImport(ProcessInitialImportRequest request);

        /// <summary>
        /// Обрабатывает отправку ДИП данных.
        /// </summary>
        [OperationContract]
        SendDpiResponse SendDpi(SendDpiRequest request);
        /// <summary>
        /// Обрабатывает отправку файла обновления версии приложения.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendSoftwareUpdates(SendSoftwareUpdateRequest request);

        /// <summary>
        /// Проверяет входящий импорт.
        /// </summary>
        [OperationContract]
        IEnumerable<ImportErrorDescription> VerifyImport(int trustedNetworkNumber, LoadType loadType);
    }
}
