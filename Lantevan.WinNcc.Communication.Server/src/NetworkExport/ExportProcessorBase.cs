using System;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Базовый класс для классов, обрабатывающих запросы на экспорт материалов доверительной сети
    /// </summary>
    /// <typeparam name="T">Тип запроса</typeparam>
    public abstract class ExportProcessorBase<T> : IDisposable where T : BaseRequest
    {
        /// <summary>
        /// Receives the reasons an export was refused; CreateExport reports these through it
        /// instead of throwing.
        /// </summary>
        protected readonly IOperationProgressNotifier Notifier;

        protected readonly int OwnNetworkNumber;
        
        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="notifier">Провайдер ошибок</param>
        /// <param name="builder">Программный интерфейс для создания пакетов доверительной сети</param>
        /// <param name="ownNetworkNumber">Номер собственной сети</param> 
        /// <param name="repository">Репозиторий</param>
        /// <param name="journalRepository">Репозиторий журналов</param>
        protected ExportProcessorBase(IOperationProgressNotifier notifier, INetworkExportBuilder builder, int ownNetworkNumber, IEntityRepository repository, IJournalRepository journalRepository)
        {
            JournalRepository = journalRepository;
            ExportBuilder = builder;
            Repository = repository;
            Notifier = notifier;
            OwnNetworkNumber = ownNetworkNumber;
        }

        /// <summary>
        /// Программный интерфейс для создания пакетов доверительной сети
        /// </summary>
        public INetworkExportBuilder ExportBuilder { get; private set; }

        protected IJournalRepository JournalRepository { get; private set; }
        
        protected IEntityRepository Repository { get; private set; }

        /// <summary>
        /// Обрабатывает запрос на экспорт
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <param name="operationType">Тип операции экспорта</param>
        public abstract void ProcessRequest(T request, ExportOperationType operationType = ExportOperationType.Create);

        /// <summary>
        /// Only the entity repository is disposed; the journal repository and the builder are not
        /// disposed here.
        /// </summary>
        public void Dispose()
        {
            if (Repository != null)
            {
                Repository.Dispose();
            }
        }

        /// <summary>
        /// Создает экспорт материалов доверительной сети. Если экспорт не требуется,
        /// сообщает об ошибке и ничего не делает.
        /// </summary>
        /// <param name="trustedNetworkNumber">Номер сети, для которой требуется создать файл экспорта</param>
        protected void CreateExport(int trustedNetworkNumber)
        {
            // The number is translated to a network, and the Export entity is looked up by that
            // network's Id.
            Network network = Repository.GetNetworkByNumber(trustedNetworkNumber);
            Export exportObject = Repository.GetById<Export>(network.Id);

            // Export is created only for a network whose export status is Required; otherwise an
            // error is reported and nothing is saved.
            if (exportObject == null || exportObject.ExportStatus != ExportStatus.RequireCreating)
            {
                Notifier.NotifyAboutError(String.Format(Resources.ExportCannotBeCreated, network.Number));
               
                return;
            }

            var query = new QueryObject(DomainModel.License);
            query.Filters["Network.Id"] = network.Id;
            // A missing license does not block the export; only a dealer license whose constraints
            // are not distributed does.
            var license = Repository.GetEntityObjectsByQuery(query).OfRealType<License>().FirstOrDefault();
            if (license != null && license.LicenseType == LicenseType.OwnMain && license.Content.IsLicenseNotDistributed())
            {
                Notifier.NotifyAboutError(String.Format(Resources.LicenseConstraintsNotSetForGivenNetwork, network.Number));

                return;
            }

            // A network without its own gate coordinator cannot get an internetwork file.
            if (network.OwnGateCoordinator == null)
            {
                Notifier.NotifyAboutError(String.Format(Resources.NotPossibleCreateInternetworkFileForNetwork, network.Number));

                return;
            }

            // Package name is both network numbers as four hex digits each; for example 26 and 300
            // give "001A012C.lzh".
            var packageName = String.Format("{0:X4}{1:X4}.lzh", OwnNetworkNumber, trustedNetworkNumber);
            var archive = ArchiveHelper.CreateArchiveForFileList(ExportBuilder.CreateExport(network), packageName);

            var loader = new NetworkExportLoader(OwnNetworkNumber);
            // The archive is stored for the network's id through the loader, using this
            // processor's repository.
            loader.SaveContext(network.Id, archive, Repository);

            WinNccLogger.WriteInformation(String.Format("Экспорт для сети {0} создан", trustedNetworkNumber), "Export");

        }

        /// <summary>
        /// Возвращает номер ССД для общей сети
        /// </summary>
        /// <param name="network">Сеть, для которой осуществляется экспорт</param>
        /// <param name="repository">Целевой репозиторий</param>        
        protected int GetNccForNetwork(Network network, IEntityRepository repository)
        {
            int ccdNumber;
            // A zero number means the task is not registered in the network, which is rejected as
            // a business rule error.
            repository.IsTaskRegisteredInNetwork(AppliedTaskNumber.Ncc, network.Id, out ccdNumber);
            if (ccdNumber == 0)
            {
                throw new BusinessRuleException(Resources.TrustedNetworkNccNotSet);
            }
            return ccdNumber;
        }

        /// <summary>
        /// Записывает в журнал информацию об экспорте доверительных сетей
        /// </summary>        
        protected void LogExportAuditAction(Guid sessionId, string networkName, int networkNumber, AuditEventType eventType, AuditEventState eventState = AuditEventState.Success)
        {
            // A logger is resolved and disposed for each record, and the network is identified by
            // its number.
            using (IAuditEventsLogger auditEventsLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                auditEventsLogger.CreateRecord(sessionId, networkName, JournalHelper.GetNetworkIdentifier(networkNumber),
                                               DomainModel.Network,
                                               eventType, eventState);
            }
        }
    }
}
