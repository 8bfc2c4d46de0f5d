/*
 * An address entry for the web proxy exclusion list, without any XML mapping attributes.
 */
namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    public class TerminalWebProxyExclusion
    {
        public string Address { get; set; }
    }
}
