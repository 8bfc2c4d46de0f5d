using Stubs.SqlServer;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Denied-link variant of the links converter; links come from the denied-links stored procedure
    /// (filled from [Import].[DelUserCros]) and their DOS codes are read as denied statuses.
    /// </summary>
    [TempExportConvertionDescription("OnProhibitedRelationshipsBetweenNetworkEntities", "AboutIllegalConnections")]
    class DeniedLinksConverter : LinksConverterBase
    {
        public DeniedLinksConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        { }

        protected override string GetCommandText()
        {
            return @"EXEC [Import].[usp_GetDeniedCollectiveTypeLinks]";
        }

        protected override bool IsDeniedLink()
        {
            return true;
        }
    }
}
