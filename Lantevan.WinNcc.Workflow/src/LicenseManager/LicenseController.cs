/*
 * Parses uploaded license content with a parser picked by the factory, checks it against the
 * license pool of the service-located license container, then either reports the outcome
 * (CheckLicense, GetLicenseConstraints) or stores it (UpdateLicense through the loader,
 * UpdateLicenseConstraints through the repository). GetLicenseFile builds in-memory license files
 * for a network from the license stored for it. After an update, registration point nodes of the
 * own network are flagged for a dictionary update when roles tied to them change. When the new
 * license has no certificates, their certificate check property is set to "0". Dispose releases
 * the injected repository and loader.
 */
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.KcaInteraction;
using Lantevan.WinNcc.Contracts.Metadata;
using System.IO;
using License = Lantevan.WinNcc.Edm.License;
using Lantevan.WinNcc.Workflow.Properties;
using static Lantevan.WinNcc.Contracts.AppliedTaskNumber;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Workflow.LicenseManager
{
    /// <summary>
    ///     Контроллер лицензий.
    /// </summary>
    public class LicenseController : IDisposable
    {
        #region Поля, свойства, конструкторы

        /// <summary>
        ///     Загрузчик лицензий.
        /// </summary>
        private readonly LicenseLoader licenseLoader;

        /// <summary>
        ///     Репозиторий.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        ///     Задаёт фабрику парсеров лицензий.
        /// </summary>
        private readonly LicenseParserFactory licenseParserFactory = new LicenseParserFactory();

        /// <summary>
        ///     Название lantevan.re.
        /// </summary>
        public readonly string LantevanRe = "LANTEVAN.RE";

        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="LicenseController"/> с указанными загрузчиком
        ///     и репозиторием лицензий.
        /// </summary>
        public LicenseController(LicenseLoader licenseLoader, IEntityRepository repository, LicenseParserFactory licenseParserFactory)
        {
            // The field initializer has already run, so this assignment replaces its factory with
            // the injected one; a null argument leaves the field null.
            this.licenseLoader = licenseLoader;
            this.repository = repository;
            this.licenseParserFactory = licenseParserFactory;
        }

        #endregion

        #region Методы

        /// <summary>
        ///     Проверяет лицензию на корректность.
        /// </summary>
        /// <param name="licenseContent">Лицензия</param>
        public LicenseInfoAfterCheck CheckLicense(LicenseContent licenseContent)
        {
            // Declared outside the try so the success branch after the catch can read them.
            LicenseInfo licenseInfo;
            LicenseInfo currentLicenseInfo;
            try
            {
                // The installation date record is written before parsing, so it stays even if the
                // parse or check below fails; an error here is also turned into ErrorMessage.
                if (licenseContent.IsFirstLoad)
                {
                    CreateInstallationDateRecord();
                }
                LicenseParser licenseParser = licenseParserFactory.GetLicenseParser(licenseContent);
                licenseInfo = licenseParser.Parse(licenseContent.Content);
                currentLicenseInfo = GetCurrentLicenseInfo();

                // The concrete LicenseContainer is resolved here; any exception from the parser,
                // the repository or the pool check ends up in the catch and becomes the
                // ErrorMessage.
                var container = ServiceLocator.Current.Resolve<LicenseContainer>();
                container.LicensePool.CheckLicense(licenseInfo);
            }
            catch (Exception exception)
            {
                // On failure only the request and session ids and the message are set; LicenseInfo
                // stays null and ConversionType keeps its default.
                return new LicenseInfoAfterCheck
                {
                    RequestId = licenseContent.RequestId,
                    SessionId = licenseContent.SessionId,
                    ErrorMessage = exception.Message
                };
            }

            // IsMainLicense comes from the current own license when one exists, else from the new
            // one; for example, a current simple license replaced by a main one gives
            // IsMainLicense false but ConversionType FromNoHierarchicalToMain. A conversion type
            // is worked out only when an own license already exists.
            return new LicenseInfoAfterCheck
            {
                LicenseInfo = licenseInfo,
                LicenseVersion = licenseInfo.Version,
                RequestId = licenseContent.RequestId,
                SessionId = licenseContent.SessionId,
                IsMainLicense = (currentLicenseInfo ?? licenseInfo).IsMain(),
                ConversionType = currentLicenseInfo != null ? GetLicenseInfoDirection(currentLicenseInfo, licenseInfo) : LicenseConversionType.NoConversion,
            };
        }

        /// <summary>
        ///     Запрашивает у контейнера лицензий свободные ограничения.
        /// </summary>
        public LicenseInfo GetAvailableLicenseConstraints(int? networkNumber)
        {
            // The network number is passed straight to the pool, including null.
            var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            return licenseContainer.LicensePool.GetFreeLicenses(networkNumber);
        }

        /// <summary>
        ///     Запрашивает у контейнера лицензий лимиты лицензии.
        /// </summary>
        public LicenseInfoAfterCheck GetLicenseConstraints(LicenseContent licenseContent)
        {
            // Unlike CheckLicense, nothing is caught here: parse or version errors reach the
            // caller, and only the version is checked, not the full license check.
            LicenseParser licenseParser = licenseParserFactory.GetLicenseParser(licenseContent);
            LicenseInfo licenseInfo = licenseParser.Parse(licenseContent.Content);

            var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            licenseContainer.LicensePool.CheckLicenseVersion(licenseInfo);
            // AvailabilityCA is capped at LicenseAllowed on the parsed object that is returned;
            // nothing is stored.
            if (licenseInfo.AppTaskRegistrationAttributes.AvailabilityCA > LicenseValue.LicenseAllowed)
            {
                licenseInfo.AppTaskRegistrationAttributes.AvailabilityCA = LicenseValue.LicenseAllowed;
            }

            return new LicenseInfoAfterCheck
                   {
                       LicenseInfo = licenseInfo,
                       LicenseVersion = licenseInfo.Version,
                       RequestId = licenseContent.RequestId,
                       SessionId = licenseContent.SessionId,
                   };
        }

        /// <summary>
        ///     Получает файлы лицензии сети с сохранёнными ограничениями.
        /// </summary>
        /// <remarks>
        ///     Если ограничения для лицензии не были распределены ранее, выбрасывает исключение.
        /// </remarks>
        /// <param name="request">Запрос сети.</param>
        /// <returns>Файлы лицензии.</returns>
        public FileStreamDataCollection GetLicenseFile(NetworkRequest request)
        {
            var result = new List<FileStreamData>();
            // This local repository hides the field: it is resolved and disposed for this call
            // alone, and the field is not used here.
            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                Network network = repository.GetNetworkByNumber(request.NetworkNumber);
                // Checks run in order: the network must exist, must have a license, and the
                // license must have been distributed; each failure throws a BusinessRuleException
                // with the network number.
                if (network == null)
                {
                    throw new BusinessRuleException(string.Format(Resources.NetworkWithNumberDoesNotExist, request.NetworkNumber));
                }

                if (network.License == null)
                {
                    throw new BusinessRuleException(string.Format(Resources.ThereIsNetworkWithLicenseNumber, request.NetworkNumber));
                }

                LicenseInfo licenseContent = network.License.Content;
                if (licenseContent.IsLicenseNotDistributed())
                {
                    throw new BusinessRuleException(string.Format(Resources.NotDefinedRaspredelenieNetworkLicenseNumber, request.NetworkNumber));
                }

                // The owner name is taken from the network record and set on the loaded content
                // before any file is generated.
                licenseContent.NetworkInformation.LicenseOwnerName = network.Name;

                var licenseFileGeneratorFactory = new LicenseFileGeneratorFactory();
                // The generator is chosen by the license version, so both generated files follow
                // that version's format.
                ILicenseGenerator generator = licenseFileGeneratorFactory.GetLicenseFileGenerator(licenseContent.Version);

                // Called before either generator call, so both files are produced after it.
                licenseContent.SetStateWatcherForRegFile();

                // Only V31 licenses get the extra LANTEVAN.RE file, and it is added ahead of the
                // license file.
                if (licenseContent.Version == LicenseVersion.Reg)
                {
                    var lantevanRe = new MemoryStream();
                    generator.GenerateLantevanRe(licenseContent, lantevanRe);
                    // Rewinds the stream so readers start at the beginning; without it they would
                    // begin at the end and read nothing.
                    lantevanRe.Position = 0;

                    result.Add(new FileStreamData
                    {
                        Content = lantevanRe,
                        RequestId = request.RequestId,
                        SessionId = request.SessionId,
                        HasContent = true,
                        Name = LantevanRe,
                    });
                }

                // The license file is always added last, so the collection holds two entries for
                // Reg licenses and one otherwise. The memory streams are not disposed here; they
                // go out with the returned collection.
                var lantevanLicense = new MemoryStream();
                generator.GenerateLantevanLicense(licenseContent, lantevanLicense);
                lantevanLicense.Position = 0;

                string fileName = generator.GetDefaultFileName(licenseContent);
                result.Add(new FileStreamData
                           {
                               Content = lantevanLicense,
                               RequestId = request.RequestId,
                               SessionId = request.SessionId,
                               HasContent = true,
                               Name = fileName,
                           });

                return new FileStreamDataCollection(result);
            }
        }

        /// <summary>
        ///     Обновляет лицензию.
        /// </summary>
        /// <param name="licenseContent">Лицензия</param>
        public void UpdateLicense(LicenseContent licenseContent)
        {
            // Order matters: the new license is parsed and checked first (a failed check throws
            // and stops everything), then compared with the pool's OwnLicense and saved through
            // the loader, then certificate settings are reset.
            LicenseParser licenseParser = licenseParserFactory.GetLicenseParser(licenseContent);
            LicenseInfo licenseInfo = licenseParser.Parse(licenseContent.Content);

            var container = ServiceLocator.Current.Resolve<LicenseContainer>();
            container.LicensePool.CheckLicense(licenseInfo);

            UpdateLicense(container.LicensePool.OwnLicense, licenseInfo);
            // Uses the new license: with no certificates, registration points with the check on
            // are switched off.
            ResetCertificatesForRegistrationPoint(licenseInfo);

            // The change event is not posted on first load.
            if (!licenseContent.IsFirstLoad)
            {
                MessageWriter.PostLicenseChangedEvent(repository.ConnectionString);
            }
        }

        /// <summary>
        ///     Обновляет ограничения.
        /// </summary>
        public void UpdateLicenseConstraints(IEnumerable<LicenseDto> licenses)
        {
            // Every DTO is validated before anything changes, so one bad entry aborts the whole
            // batch with nothing written.
            CheckLicenseDtos(licenses);


            // Updates the pool and network records, then records policy manager usage for each
            // license and saves once at the end.
            UpdateLicenseConstraints(licenses.Select(item => item.LicenseInfo));

            foreach (var license in licenses)
            {
                repository.UpdatePolicyManagerUsage(license.LicenseInfo);
            }
            repository.Save();
        }

        /// <summary>
        ///     Обновляет ограничения.
        /// </summary>
        public void UpdateLicenseConstraints(IEnumerable<LicenseInfo> licenses)
        {
            var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            // Finds the incoming license for the own network by network number; it is null when
            // the own network is not in the batch.
            LicenseInfo ownLicenseUpdated = licenses.FirstOrDefault(li => li.NetworkInformation.NetworkNumber == licenseContainer.LicensePool.OwnLicense.NetworkInformation.NetworkNumber);
            LicenseInfo ownLicense = licenseContainer.LicensePool.OwnLicense;
            // Roles are compared before the pool is updated, so the comparison uses the pool's own
            // license as it was.
            bool isRolesForRPChanged = ownLicenseUpdated != null && IsRolesForRPChanged(ownLicense, ownLicenseUpdated);
            LicensePool licensePool = licenseContainer.LicensePool;
            licensePool.UpdateLicenseConstraints(licenses);

            bool isOwnLicenseUpdate = false;
            // Walks the pool's licenses after the update and writes back only those whose network
            // number appears in the input; the pool's instance is stored, not the input object.
            foreach (LicenseInfo license in licensePool.AllLicenses)
            {
                if (licenses.Any(x => x.NetworkInformation.NetworkNumber == license.NetworkInformation.NetworkNumber))
                {
                    Network network = repository.GetNetworkByNumber(license.NetworkInformation.NetworkNumber);
                    network.License.Content = license;
                    if (network.IsOwnNetwork)
                    {
                        isOwnLicenseUpdate = true;
                    }
                }
            }

            // One Save covers every network record changed in the loop.
            repository.Save();

            // The change event is posted only when the own network was among the updated ones.
            if (isOwnLicenseUpdate)
            {
                MessageWriter.PostLicenseChangedEvent(repository.ConnectionString);
            }

            // Refresh runs after the save.
            licenseContainer.Refresh();

            if (isRolesForRPChanged)
            {
                ResetDictionaryStatusForRegistrationPoints();
            }
            // When the own network was not updated, ownLicenseUpdated is null and the call returns
            // at once.
            ResetCertificatesForRegistrationPoint(ownLicenseUpdated);
        }

        /// <summary>
        ///     Обновляет лицензию. Если изменились роли, связанные с точками регистрации, то помечает
        ///     точки регистрации как требующие обновления справочников.
        /// </summary>
        /// <param name="currentLicenseInfo">Текущая лицензия запущенной системы.</param>
        /// <param name="licenseInfo">Новая лицензия, которая будет обновлена.</param>
        public void UpdateLicense(LicenseInfo currentLicenseInfo, LicenseInfo licenseInfo)
        {
            // With no current license there is nothing to compare, so no dictionary reset; the
            // comparison must run before the loader applies the new license.
            bool isRolesForRPChanged = currentLicenseInfo != null && IsRolesForRPChanged(currentLicenseInfo, licenseInfo);
            licenseLoader.UpdateLicense(licenseInfo);
            if (isRolesForRPChanged)
            {
                ResetDictionaryStatusForRegistrationPoints();
            }
        }

        #endregion

        #region Реализация IDisposable

        /// <summary>
        ///     Освобождает ресурсы.
        /// </summary>
        public void Dispose()
        {
            // The controller owns both injected objects and disposes them here.
            if (repository != null)
            {
                repository.Dispose();
            }

            if (licenseLoader != null)
            {
                licenseLoader.Dispose();
            }
        }

        #endregion

        #region Вспомогательные методы

        /// <summary>
        /// Получает тип конвертации.
        /// </summary>
        /// <param name="currentLicenseInfo">Текущая лицензия</param>
        /// <param name="newLicenseInfo">Новая лицензия.</param>
        /// <param name="conversionType"> Тип конвертации лицензий.</param>
        private static LicenseConversionType GetLicenseConversionType(LicenseInfo currentLicenseInfo, LicenseInfo newLicenseInfo, LicenseConversionType conversionType)
        {
            // Adds FromRegToItcLicense to the given type as a flag; for example, Reg to Drametec1
            // combined with a simple-to-main change gives FromRegToItcLicense |
            // FromNoHierarchicalToMain.
            return IsConversionToItc(currentLicenseInfo, newLicenseInfo)
                       ? LicenseConversionType.FromRegToItcLicense | conversionType
                       : conversionType;
        }

        /// <summary>
        /// Проверяет, что конвертируется лицензия из 3 фазы в ИТЦ
        /// </summary>
        /// <param name="currentLicenseInfo">Текущая версия</param>
        /// <param name="newLicenseInfo">Целевая версия</param>
        private static bool IsConversionToItc(LicenseInfo currentLicenseInfo, LicenseInfo newLicenseInfo)
        {
            // True only for a change from exactly Reg to exactly Drametec1.
            return currentLicenseInfo.Version == LicenseVersion.Reg && newLicenseInfo.Version == LicenseVersion.Drametec1;
        }

        private static bool IsRolesForRPChanged(LicenseInfo license, LicenseInfo otherLicense)
        {
            // default(AppliedTaskNumber) is in the set, so a changed role with that value also
            // counts.
            var rolesForRP = new[]
                             {
                                 default(AppliedTaskNumber), CertificationAuthority, KeyCenter, RegistrationAuthority
                             };
            IEnumerable<AppliedTaskNumber> changedRoles = license.GetChangedRoles(otherLicense);
            // True when any changed role is one of the four in the set.
            return rolesForRP.Intersect(changedRoles).Any();
        }

        private void CheckLicenseDtos(IEnumerable<LicenseDto> licenses)
        {
            foreach (var license in licenses)
            {
                // Checks run in order: a positive Id, a non-empty ChangeStamp, an existing record,
                // then a byte-for-byte stamp match; a stamp mismatch throws
                // UpdatingConflictException rather than ArgumentException.
                if (license.Id <= 0)
                {
                    throw new ArgumentException(Resources.LicenseIdIsNotSetMessage);
                }

                if (license.ChangeStamp == null || license.ChangeStamp.Length == 0)
                {
                    throw new ArgumentException(string.Format(Resources.LicenseChangeStampIsNotSetMessage, license.Id));
                }

                var currentLicense = repository.GetById<License>(license.Id);
                if (currentLicense == null)
                {
                    throw new ArgumentException(string.Format(Resources.LicenseNotFoundMessage, license.Id));
                }

                if (!license.ChangeStamp.SequenceEqual(currentLicense.ChangeStamp))
                {
                    throw new UpdatingConflictException(string.Format(Resources.LicenseUpdatingConflictMessage));
                }
            }
        }

        private void CreateInstallationDateRecord()
        {
            // Required joins an ambient transaction or starts a new one; Complete is reached only
            // if the create and save succeed, so an exception leaves the scope uncompleted.
            using (var scope = new TransactionScopeDecorator(TransactionScopeOption.Required))
            {
                var factory = new InstallationDateFactory();
                factory.CreateInstallationDateRecord(repository);
                repository.Save();
                scope.Complete();
            }
        }

        private LicenseInfo GetCurrentLicenseInfo()
        {
            // Returns null when there is no own license, which CheckLicense reads as no
            // conversion.
            License license = repository.GetOwnLicense();
            return license == null ? null : license.Content;
        }

        /// <summary>
        /// Получает тип конвертации между лицензиями.
        /// </summary>
        /// <param name="currentLicenseInfo">Текущая лицензия</param>
        /// <param name="newLicenseInfo">Новая лицензия.</param>
        private LicenseConversionType GetLicenseInfoDirection(LicenseInfo currentLicenseInfo, LicenseInfo newLicenseInfo)
        {
            // Later checks overwrite earlier ones. Simple to Main gives FromNoHierarchicalToMain;
            // Simple to Dependant gives FromNoHierarchicalToDependent; Dependant to Dependant
            // gives NoConversion, or FromRegToItcLicense when it is also Reg to Drametec1; either
            // hierarchy change combined with Reg to Drametec1 also gets the FromRegToItcLicense
            // flag.
            var conversionType = LicenseConversionType.NoConversion;

            if (IsConversionToItc(currentLicenseInfo, newLicenseInfo))
            {
                conversionType = LicenseConversionType.FromRegToItcLicense;
            }

            if (currentLicenseInfo.IsSimple() || currentLicenseInfo.IsDependant())
            {
                if (newLicenseInfo.IsMain())
                {
                    conversionType = GetLicenseConversionType(currentLicenseInfo, newLicenseInfo, LicenseConversionType.FromNoHierarchicalToMain);
                }
            }

            if (currentLicenseInfo.IsSimple() && newLicenseInfo.IsDependant())
            {
                conversionType = GetLicenseConversionType(currentLicenseInfo, newLicenseInfo, LicenseConversionType.FromNoHierarchicalToDependent);
            }

            return conversionType;
        }


        private List<NetworkNode> GetRegistrationPointNodes()
        {
            // Registration points are the nodes of the own network that have the RC applied task.
            int ownNetworkId = repository.GetOwnNetwork().Id;
            return repository.GetNetworkNodesWithAppliedTask(ownNetworkId, RC).ToList();
        }

        /// <summary>
        /// Если отсуствуют сертификаты, и у точки регистрации установлена галочка "Включить проверку СКЗИ",
        /// убирает её.
        /// </summary>
        /// <param name="licenseInfo">Лицензия</param>
        private void ResetCertificatesForRegistrationPoint(LicenseInfo licenseInfo)
        {
            // A null license or one that has some certificates needs no change.
            if (licenseInfo == null || licenseInfo.HasSomeCertificates())
            {
                return;
            }

            foreach (NetworkNode registrationPointNode in GetRegistrationPointNodes())
            {
                // Takes the RC registration of each node returned for RC.
                AppliedTaskRegistration rpRegistration = registrationPointNode.AppliedTaskRegistrations.First(x => x.AppliedTask.Code == RC);
                var isVerifyCertificatesValue = "0";
                // The value is compared as a string, so only nodes whose value is not already "0"
                // are changed and flagged for a dictionary update.
                if (rpRegistration[AppliedTaskRegistrationPropertyName.IsVerifyCertificates].GetValue().ToString() != isVerifyCertificatesValue)
                {
                    rpRegistration.SetProperty(AppliedTaskRegistrationPropertyName.IsVerifyCertificates, new StringMetadata { Value = isVerifyCertificatesValue }, repository);
                    registrationPointNode.RequiresDictionaryUpdate();
                }

                // Saves after each node, including nodes that were not changed.
                repository.Save();
            }
        }

        private void ResetDictionaryStatusForRegistrationPoints()
        {
            foreach (NetworkNode registrationPointNode in GetRegistrationPointNodes())
            {
                // Every registration point is flagged regardless of its state, and a single save
                // follows the loop.
                registrationPointNode.RequiresDictionaryUpdate();
            }

            repository.Save();
        }

        #endregion
    }
}
