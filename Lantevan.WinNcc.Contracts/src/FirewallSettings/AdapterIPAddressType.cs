namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Members are matched by their numeric value, so keep each existing number unchanged.
    /// </summary>
    public enum AdapterIPAddressType
    {
        SetOnNode = 0,
        IPAddress = 1,
        // for correct back-compatibility, this enum member cannot be deleted or reordered
    }
}
