/*
 * Distributes licenses to subordinate networks when the installation holds a main license;
 * otherwise DoWork does nothing and reports no error. Each row of [Import].LicenseFiles is read as
 * a byte blob, parsed, and copied into the License of the network with the same number, with a
 * save after each file. A row that fails is reported and skipped. Afterwards the license container
 * is resolved from the service locator and refreshed. If it reports the license as not
 * distributed, hasErrors makes ShouldContinue return false.
 */
#region Usings

using System;
using System.Data;
using System.Data.EntityClient;
using Stubs.SqlServer;
using System.IO;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm;
using Unity;
using System.Linq;

#endregion

namespace Lantevan.WinNcc.DosNccConverter
{
    ///<summary>
    ///Класс, производящий распределение лицензий на подчиненные сети.
    ///</summary>
    [TempExportConvertionDescription("DownloadLicensesForSubordinateNetworks", "DownloadLicensesForSubordinateNetworks")]
    internal class LoadDistributedLicenseStepConverter : BaseConvertingStep
    {
        private bool hasErrors;

        private LicenseRegFileParser licenseRegFileParser;

        public LoadDistributedLicenseStepConverter(
            ILicenseContainer licenseContainer,
            LicenseRegFileParser licenseRegFileParser,
            string connectionString)
            : base(connectionString, licenseContainer, null)
        {
            this.licenseRegFileParser = licenseRegFileParser;
        }

        public override void DoWork()
        {
            // Returning early leaves hasErrors false, so a non-main installation lets the run
            // continue.
            if (!this.LicenseContainer.LicenseInfo.IsMain())
            {
                return;
            }

            using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
            {
                this.DistributeDependentNetworkLicenses(repository);

                // The check runs on the container resolved from the service locator after Refresh,
                // so it is made after the saves above.
                var licenseContainer = Lantevan.WinNcc.ServiceLocation.ServiceLocator.Current.Resolve<ILicenseContainer>();
                licenseContainer.Refresh();

                //  Проверяем поучившуюся лицензию
                if (licenseContainer.LicenseInfo.IsLicenseNotDistributed())
                {
                    this.hasErrors = true;
                    this.WriteMessage(new MessageEventArgs(
                        ConverterOperationType.General, null, null, ConverterMessageType.Error, Resources.LicenseForYourNetworkIsNotDistributed));
                }
            }
        }

        public override bool ShouldContinue()
        {
            return !this.hasErrors;
        }

        private void DistributeDependentNetworkLicenses(IEntityRepository repository)
        {
            // The provider part of the entity connection string is extracted so that a plain
            // SqlConnection can read the import table.
            var generalConnectionStringBuilder = new EntityConnectionStringBuilder(this.WinNccConnectionString);
            var registrationFileParser = new LicenseRegFileParser();

            using (var connection = new SqlConnection(generalConnectionStringBuilder.ProviderConnectionString))
            {
                connection.Open();
                var comand = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600);
                comand.CommandText = "SELECT Content FROM [Import].LicenseFiles";

                using (SqlDataReader reader = comand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The blob is copied in 16384-byte chunks until a call returns fewer
                        // bytes. A 40000-byte blob reads 16384, 16384 and 7232; a 32768-byte blob
                        // needs a third call that returns 0 and writes nothing.
                        const int ChunkSize = 16384;
                        var licenseFile = new MemoryStream();
                        long startIndex = 0;

                        long returnedBytes;
                        byte[] buffer;
                        do
                        {
                            buffer = new byte[ChunkSize];
                            returnedBytes = reader.GetBytes(
                                reader.GetOrdinal("Content"), startIndex, buffer, 0, ChunkSize);
                            // The cast cannot overflow because returnedBytes never exceeds
                            // ChunkSize.
                            licenseFile.Write(buffer, 0, (int)returnedBytes);

                            startIndex += returnedBytes;
                        }
                        while (returnedBytes == ChunkSize);

                        try
                        {
                            licenseFile.Flush();
                            licenseFile.Position = 0;
                            // The whole accumulated blob is parsed at once.
                            LicenseInfo licenseInfo = registrationFileParser.Parse(licenseFile.ToArray());

                            //  ищем сеть
                            Network network = repository.GetNetworkByNumber(licenseInfo.NetworkInformation.NetworkNumber);

                            //  если сети нет - сообщяем об этом
                            if (network == null)
                            {
                                // A license for a network missing from the repository is only
                                // logged, and continue moves on to the next row.
                                WinNccLogger.WriteWarning(
                                    string.Format("Есть информация о лицензии подчиненной сети {0}, которой нет в головной лицензии", licenseInfo.NetworkInformation.NetworkNumber), "Converter");
                                continue;
                            }

                            License license = network.License;

                            if (license == null)
                            {
                                this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, string.Format(Resources.FoundLicenseForSlaveNetworkWithNumber, licenseInfo.NetworkInformation.NetworkNumber)));
                            }

                            // Each role returned by this call yields a warning naming the
                            // subordinate network, the role's name and this installation's network
                            // number.
                            foreach (var role in licenseInfo.DeleteRoleFromLicenseIfNotExistsInGeneralLicense(this.LicenseContainer.LicensePool.GeneralLicense))
                            {
                                var actionName = AppliedTaskHelper.GetNameByCode(role);
                                var message = string.Format(Resources.DeleteRoleFromLicenseIfNotExistsInGeneralLicense, network.Number, actionName, this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber);
                                this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Warning, message));
                            }

                            // Content is read, changed with CopyData, and assigned back so that
                            // the property setter receives the updated value.
                            var licenseContent = license.Content;
                            licenseContent.CopyData(licenseInfo);
                            license.Content = licenseContent;
                            // Saving per file keeps licenses already written even if a later row
                            // fails.
                            repository.Save();
                        }
                        catch (Exception error)
                        {
                            // Any exception while handling one row produces an error message and a
                            // log entry, and the reader moves on to the next row.
                            this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, Resources.CouldNotAllocateLicenseForSubordinateNetwork));
                            WinNccLogger.WriteError(error, "Converter");
                        }
                    }
                }

                // Closes the connection before the using block disposes it.
                connection.Close();
            }
        }
    }
}
