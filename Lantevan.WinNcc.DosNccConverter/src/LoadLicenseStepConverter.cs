namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using directives.

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.EntityClient;
    using System.IO;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.DosNccConverter.Properties;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.KcaInteraction;
    using Lantevan.WinNcc.Licensing;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.LicenseManager;
    using Entities = Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;

    using Unity;

    #endregion
    
    /// <summary>
    /// Шаг добавления и обновления лицензий в базе WinNcc
    /// </summary>
    [TempExportConvertionDescription("AboutLicenseLoad", "AboutLicenseLoad")]
    internal class LoadLicenseStepConverter : BaseConvertingStep
    {
        /// <summary>
        /// Путь к текущему backup
        /// </summary>
        private readonly string dosNccPath;

        /// <summary>
        /// Парсер лицензионного файла
        /// </summary>
        private readonly LicenseRegFileParser licenseRegFileParser;

        /// <summary>
        /// Строка подключения к базе данных
        /// </summary>
        private readonly string sqlConnectionString;

        /// <summary>
        /// Показывает, есть ли ошибки при преобразовании
        /// </summary>
        private bool hasErrors;

        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LoadLicenseStepConverter"/> 
        /// </summary>
        /// <param name="winNccConnectionString">
        /// Строка подключения к WinNcc
        /// </param>
        /// <param name="licenseContainer">
        /// Контейнер данных о лицензии
        /// </param>
        /// <param name="licenseRegFileParser">
        /// Парсер лицензионного файла
        /// </param>
        /// <param name="dosNccPath">
        /// Путь к текущему пути к откату
        /// </param>
        public LoadLicenseStepConverter(string winNccConnectionString, ILicenseContainer licenseContainer, LicenseRegFileParser licenseRegFileParser, string dosNccPath)
            : base(null, licenseContainer, null) 
        {
            this.licenseRegFileParser = licenseRegFileParser;
            this.dosNccPath = dosNccPath;

            EntityConnectionStringBuilder entityBuilder = new EntityConnectionStringBuilder(winNccConnectionString);
            // Only the SQL provider part is kept, for posting the integration event later.
            this.sqlConnectionString = entityBuilder.ProviderConnectionString;
       }

        #endregion

        #region Реализация IConverterStep

        /// <summary>
        /// Запускает шаг преобразования
        /// </summary>
        public override void DoWork()
        {
            using (TransactionalSessionScope unit = Entities.UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                // The repository is not disposed here. Its changes are committed only by
                // unit.Complete at the end.
                IEntityRepository repository = RepositoryFactory.CreateWithoutEvents();
                ILicenseContainer licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();

                LicenseLoader licenseLoader = new LicenseLoader(repository, new NetworkFactory());

                Network network = null;
                var allLicenses = repository.GetAll<License>().ToList();
                LicenseInfo generalLicense = this.GetGeneralLicense(allLicenses);
                // Both licenses are taken from the loaded list before the deletes below, so their
                // contents are still available afterwards.
                LicenseInfo ownLicense = this.GetOwnLicense(allLicenses);

                // чистим всю таблицу с лицензиями (DOSNCCRU-125)
                foreach (License license in allLicenses)
                {
                    repository.Delete(license);
                }

                // All existing licenses are deleted first. Every path below writes them back, and
                // an early return rolls the delete back because Complete is not reached.
                repository.Save();

                #region LicenseLoading.

                if (generalLicense != null)
                {
                    licenseLoader.UpdateLicense(generalLicense);

                    // в системе может не быть личной сети, поэтому небходимо проверить
                    // этот момент и выдать соответствующее сообщение
                    if (ownLicense == null)
                    {
                        this.hasErrors = true;
                        this.WriteMessage(
                            new MessageEventArgs(
                                ConverterOperationType.DosNccFetch,
                                null,
                                null,
                                ConverterMessageType.Error,
                                Resources.NotFoundInDatabaseLicenseToItsNetwork));
                        return;
                    }

                    // The own network is queried after the general license has been written, so it
                    // reflects that update.
                    network = this.GetOwnNetwork(repository);

                    // если личная сеть есть, берем лицензионный файл из backup
                    if (network != null)
                    {
                        string filePath = Path.Combine(this.dosNccPath, "lantevan.reg");
                        // The file lantevan.reg in the data folder is used only for the task
                        // registrations and the network object list. The version, network info,
                        // contacts and properties stay as they were in the database.
                        LicenseInfo licenseFromFile = File.Exists(filePath)
                                                          ? this.licenseRegFileParser.Parse(filePath)
                                                          : ownLicense;
                        LicenseInfo db = network.License.Content;
                        var newContent = new LicenseInfo(
                            db.Version,
                            db.NetworkInformation,
                            db.VersionInfo,
                            licenseFromFile.ApplicationTaskRegistration,
                            licenseFromFile.AppTaskRegistrationAttributes,
                            db.Contacts,
                            db.LicenseProperties,
                            licenseFromFile.NetworkObjects)
                                 {
                                    Id = db.Id,
                                    ChangeStamp = db.ChangeStamp
                                 };
                        network.License.Content = newContent;
                    }
                }
                else if (ownLicense != null)
                {
                    licenseLoader.UpdateLicense(ownLicense);
                }
                else
                {
                    // на личном ПЦ лицензия/сеть не определены - значит загружаем из лицензионного файла backup
                    //   Однако проверяем, подходит ли 
                    //   а) Если нет, то лицензия вообще не грузится, что приведет к ошибке
                    DirectoryInfo backupDirectoryInfo = new DirectoryInfo(this.dosNccPath);
                    // Here the license file is read from the parent of the data folder, not from
                    // the data folder itself.
                    LicenseInfo ownLicenseOfPC = this.licenseRegFileParser.Parse(Path.Combine(backupDirectoryInfo.Parent.FullName, "lantevan.reg"));
                    // CheckLicense is called before the license is written. An exception from it
                    // propagates out of DoWork and the transaction is not completed.
                    licenseContainer.LicensePool.CheckLicense(ownLicenseOfPC);
                    licenseLoader.UpdateLicense(ownLicenseOfPC);                    
                }

                #endregion

                repository.Save();

                #region Recalc kca integration event

                // This assumes the own network exists by now. If it is null, network.Id throws
                // NullReferenceException.
                network = this.GetOwnNetwork(repository);

                // инициируем событие обсчета для КCА
                MessageWriter.PostEventManually(this.sqlConnectionString, network.Id, DomainModel.Network, KcaDomainEventType.Modified);

                // The container is refreshed from the saved data before the distribution check
                // runs.
                licenseContainer.Refresh();

                // не сохраняем изменения, если лицензия не подходит
                if (licenseContainer.LicenseInfo.IsLicenseNotDistributed())
                {
                    this.hasErrors = true;
                    this.WriteMessage(
                        new MessageEventArgs(
                            ConverterOperationType.DosNccFetch,
                            null,
                            null,
                            ConverterMessageType.Error,
                            Resources.LicenseForYourNetworkIsNotDistributed));
                    // Returning without Complete rolls back the whole license reload, including
                    // the deletes.
                    return;
                }

                #endregion

                unit.Complete();
            }
        }

        /// <summary>
        /// Определяет, нужно ли выполнять последующие шаги преобразования
        /// </summary>
        public override bool ShouldContinue()
        {
            return !this.hasErrors;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Возвращает общую лицензию
        /// </summary>
        /// <param name="licenses">
        /// Список лицензий
        /// </param>
        /// <returns>
        /// Общая лицензия
        /// </returns>
        private LicenseInfo GetGeneralLicense(IEnumerable<License> licenses)
        {
            // If there are several licenses of the type, only the first is used. null means none
            // was found.
            License license = licenses.FirstOrDefault(item => item.LicenseType == LicenseType.General);
            LicenseInfo licenseInfo = null;
            if (license != null)
            {
                licenseInfo = license.Content;
            }

            return licenseInfo;
        }

        /// <summary>
        /// Возвращает личную лицензию
        /// </summary>
        /// <param name="licenses">
        /// Список лицензий
        /// </param>
        /// <returns>
        /// Личная лицензия
        /// </returns>
        private LicenseInfo GetOwnLicense(IEnumerable<License> licenses)
        {
            License license = licenses.FirstOrDefault(item => item.LicenseType == LicenseType.OwnMain);
            LicenseInfo licenseInfo = null;
            if (license != null)
            {
                licenseInfo = license.Content;
            }

            return licenseInfo;
        }

        /// <summary>
        /// Получаем личную сеть
        /// </summary>
        /// <param name="repository">репозиторий</param>
        /// <returns>личная сеть</returns>
        private Entities.Network GetOwnNetwork(IEntityRepository repository)
        {
            QueryObject queryObject = new QueryObject(DomainModel.Network);
            queryObject.Filters["IsOwnNetwork"] = true;
            // This returns the first network flagged as own, or null if there is none.
            return repository.GetEntityObjectsByQuery<Entities.Network>(queryObject).FirstOrDefault();
        }

        #endregion
    }
}
