/*
 * Holds an immutable pair of a settings string and an integer type identifier, both fixed at
 * construction.
 */
namespace Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders
{
    public class TerminalSetting
    {
        public readonly string Settings;

        public readonly int TypeId;

        public TerminalSetting(string settings, int typeId)
        {
            Settings = settings;
            TypeId = typeId;
        }
    }
}
