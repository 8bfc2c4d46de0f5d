/*
 * Settings objects expose their settings kind and serialize themselves to an XML string.
 */
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.ConfigSettings
{
    public interface IConfigSettingsWrapper
    {
        ConfigSettingsType ConfigSettingsType { get; }

        string SaveToXml();
    }
}
