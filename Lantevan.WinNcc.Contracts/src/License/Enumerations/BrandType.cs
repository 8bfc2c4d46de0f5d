namespace Lantevan.WinNcc.Contracts.License.Enumerations
{
    /// <summary>
    /// Тип Бренда
    /// </summary>
    public enum BrandType
    {
        // ReSharper disable InconsistentNaming
        ViPNet,
        /// <summary>
        /// The member names are the brand names as they stand, so the naming inspection is switched
        /// off here.
        /// </summary>
        CdpNet,
        // ReSharper restore InconsistentNaming
    } ;
}
