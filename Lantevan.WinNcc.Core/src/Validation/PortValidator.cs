/*
 * Accepts a string only if it parses as an integer from 1 to 65535.
 */
namespace Lantevan.WinNcc.Core.Validation
{
    public static class PortValidator
    {
        public static bool Validate(string value)
        {
            int port;
            return int.TryParse(value, out port) && port > 0 && port < 65536;
        }
    }
}
