/*
 * Turns a NetworkNodeDisposition value into its localized caption, in the same way as the
 * configuration type converter. Only the forward direction is supported, and ConvertBack throws.
 */
using System;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.WinNcc.Properties;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class NetworkNodeDispositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, or a value of another type, becomes null here and bypasses the switch.
            var networkNodeDisposition = value as NetworkNodeDisposition?;

            if (networkNodeDisposition != null)
            {
                var disposition = networkNodeDisposition.Value;
                switch (disposition)
                {
                    case NetworkNodeDisposition.DividedByFirewall:
                        return Resources.DividedByFirewall;
                    case NetworkNodeDisposition.InOneLocalNetwork:
                        return Resources.inOneLocalNetwork;
                    case NetworkNodeDisposition.NotSet:
                        return Resources.notSet;
                }
            }

            // Input that is not a disposition, or a disposition with no case above, is returned as
            // it came rather than converted.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
