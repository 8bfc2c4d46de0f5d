namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using System;
    using System.IO;
    using System.Transactions;

    using EventHandling.Common;

    using Lantevan.WinNcc.Communication.Server.Properties;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.DosNccConverter;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    /// <summary>
    /// Класс, обрабатывающий загрузку данных по сетевому сотрудничеству
    /// </summary>
    public class NetworkInteractionDataLoader
    {
        /// <summary>
        /// Публикатор событий
        /// </summary>
        private readonly IEventPublisher eventPublisher;

        /// <summary>
        /// Парсер
        /// </summary>
        private readonly ImportContentProcessor importContentProcessor;

        /// <summary>
        /// Инициализирует новый объект класса <see cref="NetworkInteractionDataLoader"/>.
        /// </summary>
        /// <param name="eventPublisher">Публикатор событий.</param>
        public NetworkInteractionDataLoader(IEventPublisher eventPublisher)
        {
            // Fails at construction so every later error report has a publisher to raise events
            // through.
            if (eventPublisher == null)
            {
                throw new ArgumentNullException("eventPublisher");
            }

            this.eventPublisher = eventPublisher;
            // One processor per loader; it is shared by every LoadImport call on this instance.
            importContentProcessor = new ImportContentProcessor();
        }

        #region Методы

        /// <summary>
        /// Загрузка импорта
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии</param>
        /// <param name="requestId">Идентификатор запроса</param>
        /// <param name="content">Содержимое файла импорта</param>
        /// <param name="envelopeName">Имя конверта</param>
        /// <param name="networkNumber">Номер внешней сети</param>
        /// <param name="requiredNetworkNumber">Требуемый номер внешней сети</param>
        public void LoadImport(Guid sessionId, Guid requestId, Stream content, string envelopeName = null, int networkNumber = 0, int requiredNetworkNumber = 0)
        {
            // Any exception, including a failed save or transaction commit, is logged and sent to
            // the user as an error event instead of reaching the caller.
            try
            {
                // ReadCommitted is set explicitly, so the import reads only committed network
                // data.
                TransactionOptions transactionOptions = new TransactionOptions
                {
                    IsolationLevel = IsolationLevel.ReadCommitted
                };

                // Транзакция для обработки импорта
                using (TransactionScopeDecorator scope = new TransactionScopeDecorator(TransactionScopeOption.Required, transactionOptions))
                {
                    using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                    {
                        // Returns null when the file cannot be read as an import; VerifyImport
                        // turns that into the corrupted-file error.
                        ImportInfo info = ProcessImport(content, envelopeName, networkNumber, repository);

                        // Проверяем, что файл не битый, что можно по данному файлу произвести импорт и что импорт от нас
                        // Если проверка включает установку связи но нам не удается установить связь, то импорт не продолжается
                        if (!VerifyImport(info, sessionId, requestId, requiredNetworkNumber, repository))
                        {
                            // The scope is never completed on this path, so anything the processor
                            // staged in the repository is rolled back.
                            return;
                        }

                        // Если уровень импорта - установка взаимодействия, то сохраняем сеть
                        if (info.LoadType == LoadType.User)
                        {
                            // An EstablishInteraction import is saved and completed before the
                            // outdated check, so the network is kept even if the import is then
                            // judged old.
                            repository.Save();
                            // Complete may be called only once per scope; an import that is both
                            // EstablishInteraction and Process would call it twice and end up in
                            // the catch below.
                            scope.Complete();
                        }

                        // Если данный импорт устарел, то его можно не производить. 
                        if (IsImportOutdated(info, repository))
                        {
                            // An outdated import is logged only, with no event for the user, and
                            // nothing after this point is saved.
                            WinNccLogger.WriteError(string.Format("Импорт для сети {0} устарел.", info.NetworkNumber), "Import");
                            return;
                        }

                        // Если уровень импорта - необходимо произвести обработку, то меняем статус на "Необходимо провести обработку" и выходим.
                        // Обработка будет произведена отдельным обработчиком по сработке задачи.
                        if (info.LoadType == LoadType.MFTP)
                        {
                            // Only the status change is saved here; the import data itself is
                            // processed later by a separate handler.
                            ImportRequiresProcessing(info, repository);
                            repository.Save();
                            scope.Complete();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                // Only the exception message reaches the user; the stack trace is not logged.
                NotifyAboutError(sessionId, requestId, exc.Message);
            }
        }

        /// <summary>
        /// Загружает импорт.
        /// </summary>
        /// <param name="networkInteractionData">Данные по сетевому обмену.</param>
        public void LoadImport(NetworkInteractionData networkInteractionData)
        {
            // Envelope name and network number are left at their defaults, so the processor gets
            // null and 0 for them.
            LoadImport(networkInteractionData.SessionId, networkInteractionData.RequestId, networkInteractionData.Content, 
                null, 0, networkInteractionData.RequiredNetworkNumber);
        }

        /// <summary>
        /// Если файл по импорту не устарел, то его нужно поставить в порядок обработки.
        /// </summary>
        /// <param name="importInformation">Данные об импорте.</param>
        /// <param name="repository">Репозиторий.</param>
        private void ImportRequiresProcessing(ImportInfo importInformation, IEntityRepository repository)
        {
            // The network is expected to exist by now, since a null result would fail on the next
            // line.
            Network network = repository.GetNetworkByNumber(importInformation.NetworkNumber);

            // Создать запись о статусе импорта, если он отсутствует
            if (network.Import == null)
            {
                // A new status record takes the file's creation time as its change date.
                network.Import = new Import
                {
                    ChangeStatusDate = importInformation.CreationTime
                };

                repository.Save(network.Import);
            }

            // Установить статус "Файл получен"
            network.Import.SetImportStatus(ImportStatus.RequireProcessing, repository);
        }

        /// <summary>
        /// Проверяет, что импорт устарел относительно уже принятого.
        /// </summary>
        /// <param name="existingImportDate">Дата создания существующего импорта.</param>
        /// <param name="incomingImportDate">Дата создания подгружаемого импорта</param>
        /// <returns>Если импорт устарел, то <c>true</c></returns>
        private bool IsImportOld(DateTime? existingImportDate, DateTime incomingImportDate)
        {
            // No import accepted yet, so any incoming file counts as newer.
            if (!existingImportDate.HasValue)
            {
                return false;
            }

            existingImportDate = existingImportDate.Value.ToLocalTime();
            incomingImportDate = incomingImportDate.ToLocalTime();
            // Dates within one second count as the same import, so resending a file is treated as
            // old; e.g. 10:00:00.4 against 10:00:00.9 differ by 0.5 s and count as outdated.
            return (Math.Abs((existingImportDate.Value.ToLocalTime() - incomingImportDate.ToLocalTime()).TotalSeconds) < 1) || (existingImportDate > incomingImportDate);
        }

        /// <summary>
        /// Проверить, что импорт устарел относительно нашего значения
        /// </summary>
        /// <param name="importInformation">Данные об импорте</param>
        /// <param name="repository">Репозиторий</param>
        /// <returns>True - импорт устарел, иначе - False</returns>
        private bool IsImportOutdated(ImportInfo importInformation, IEntityRepository repository)
        {
            int networkNumber = importInformation.NetworkNumber;
            Network network = repository.GetNetworkByNumber(networkNumber);
            // An unknown network or one with no import record is never outdated.
            return (network != null) && (network.Import != null) &&
                   IsImportOld(network.Import.LastAcceptedImportCreationDate, importInformation.CreationTime);
        }

        /// <summary>
        /// Оповестить источник об ошибке
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии</param>
        /// <param name="requestId">Идентификатор запроса</param>
        /// <param name="errorMessage">Текст сообщения об ошибке</param>
        private void NotifyAboutError(Guid sessionId, Guid requestId, string errorMessage)
        {
            WinNccLogger.WriteError(errorMessage, "Import");

            // Оповестить пользователя об ошибке
            eventPublisher.RaiseEvents(
                sessionId,
                requestId,
                new[]
                {
                    new InformationData
                    {
                        // The same text is written to the log and shown to the user.
                        Message = errorMessage, 
                        MessageType = MessageType.Error
                    }
                });
        }

        /// <summary>
        /// Обработка файла импорта.
        /// </summary>
        /// <param name="content">Содержимое файла</param>
        /// <param name="envelopeName">Имя конверта</param>
        /// <param name="networkNumber">Внешний номер сети.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Информация об импорте.</returns>
        private ImportInfo ProcessImport(Stream content, string envelopeName, int networkNumber, IEntityRepository repository)
        {
            using (MemoryStream outputStream = new MemoryStream())
            {
                // The whole stream is buffered in memory before parsing, so large files are held
                // in full.
                content.CopyTo(outputStream);
                return importContentProcessor.ProcessImportStream(outputStream, repository, envelopeName, networkNumber);
            }
        }

        /// <summary>
        /// Проверяет, что импорт корректен и ему можно доверять.
        /// </summary>
        /// <param name="importInformation">The import information.</param>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="requestId">Идентификатор запроса.</param>
        /// <param name="requiredNetworkNumber">Требуемый номер сети</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Возвращает <c>true</c> если данный импорт можно доверять, <c>false</c> — иначе.</returns>
        private bool VerifyImport(ImportInfo importInformation, Guid sessionId, Guid requestId, int requiredNetworkNumber, IEntityRepository repository)
        {
            // Если файл нарушен, то установление взаимодействия невозможно и извещается пользователь
            if (importInformation == null)
            {
                // A null result from parsing is the only sign of a damaged file.
                NotifyAboutError(sessionId, requestId, Resources.FileCorruptedDataGateway);
                return false;
            }

            // Если данный файл с уровнем импорта "Установление взаимодействия", то нужно проверить что там есть необходимая информация
            if (importInformation.LoadType == LoadType.User)
            {
                // Zero in either field means the gateway coordinator is missing, without which
                // interaction cannot be set up.
                if ((importInformation.GatewayNumber == 0) || 
                    (importInformation.GatewayIdentifier == 0))
                {
                    NotifyAboutError(sessionId, requestId, Resources.NoInformationAboutGatewayCoordinator);
                    return false;
                }
            }

            // Проверяем, что данную версию можно загрузить
            Network ownNetwork = repository.GetOwnNetwork();
            // Versions up to and including our own MaxVer are accepted.
            if (importInformation.Version > ownNetwork.MaxVer)
            {
                NotifyAboutError(sessionId, requestId, Resources.VersionOfGatewayOfInformationContainedInFileIsNotSupported);
                return false;
            }

            // Если файл для нас не предназначен, то его просто нужно пропустить
            if (!importInformation.ImportToOurNetwork)
            {
                // This check comes after the version check, so an unsupported version is reported
                // even for a file meant for another network.
                NotifyAboutError(sessionId, requestId, Resources.FileWithGatewayInformationIsCorruptOrIntendedForAnotherNetworkViPNet);
                return false;
            }

            int networkNumber = importInformation.NetworkNumber;

            // Если номер сети равен нашему, то не должно быть импорта
            if (ownNetwork.Number == networkNumber)
            {
                // A file describing our own network is rejected, since interaction is only with
                // other networks.
                NotifyAboutError(sessionId, requestId, Resources.SelectedFileContainsInformationComingInternetworking);
                return false;
            }

            // Если внешний номер не равен требуемому, то не обрабатываем, так как файл для произведения загрузки по руководству не подходит
            if (requiredNetworkNumber > 0 && requiredNetworkNumber != networkNumber)
            {
                // A requiredNetworkNumber of zero or less turns this check off.
                NotifyAboutError(sessionId, requestId, Resources.FirewallInformationIncludesDataOnNetworkOtherThanSelected);
                return false;
            }

            return true;
        }
        #endregion
    }
}
