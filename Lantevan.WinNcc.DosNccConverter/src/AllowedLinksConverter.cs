/*
 * Configures the shared link conversion for allowed links: rows come from the
 * Import.usp_GetCollectiveTypeLinks procedure and legacy collectives are created.
 */
using Stubs.SqlServer;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("OfAllowedConnectionsBetweenNetworkObjects", "OnLinksBetweenNetworkObjects")]
    class AllowedLinksConverter : LinksConverterBase
    {
        public AllowedLinksConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache, shouldCreateLegacyCollectives: true)
        { }

        protected override string GetCommandText()
        {
            return @"EXEC [Import].[usp_GetCollectiveTypeLinks]";
        }

        /// <summary>
        /// Returning false marks every link read by this converter as allowed rather than denied.
        /// </summary>
        protected override bool IsDeniedLink()
        {
            return false;
        }
    }
}
