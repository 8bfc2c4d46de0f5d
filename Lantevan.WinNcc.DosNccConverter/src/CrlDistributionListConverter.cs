/*
 * Converts the DOS NCC distribution list entirely on the server by running the
 * [Import].[ConvertDistributionList] stored procedure. The procedure runs over a connection of its
 * own from OpenConnection rather than the shared WinNccConnection. Any failure is reported as a
 * user-list error message and logged, but it is not rethrown, so the conversion run continues.
 */
using System;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("OnMailingListOfRevokedCertificates", "OnMailingListOfRevokedCertificates")]
    class CrlDistributionListConverter : BaseConverter
    {
        public CrlDistributionListConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            try
            {
                // The using blocks dispose the command and the connection whether or not the
                // procedure succeeds.
                using (var connection = OpenConnection())
                using (var command = SqlHelper.CreateCommandWithSpecificTimeout(connection))
                {
                    command.CommandType = CommandType.StoredProcedure;
                    command.CommandText = "[Import].[ConvertDistributionList]";
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception exception)
            {
                WriteMessage(MessageBuilder.ErrorMessage(
                    ConverterOperationType.General,
                    ConverterMessageType.Error,
                    ConverterObjectType.NetworkObject,
                    null,
                    ConverterObjectType.UserList,
                    null,
                    exception.Message,
                    null));
                WinNccLogger.WriteError(exception, "Converter");
            }
        }
    }
}
