/*
 * Turns a firewall ConfigurationType value into a localized description for display. Conversion
 * runs one way only, so ConvertBack throws NotImplementedException.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.WinNcc.Properties;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class ConfigurationTypeConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The 'as' cast to a nullable yields null for null input or for a value of any other
            // type, so such values skip the switch.
            var configuration = value as ConfigurationType?;
            if (configuration != null)
            {
                var config = configuration.Value;
                switch (config)
                {
                    case ConfigurationType.K1:
                        return Resources.forConfigurationOpenInternet;
                    case ConfigurationType.K0:
                        return Resources.forMainConfiguration;
                    case ConfigurationType.Any:
                        return Resources.forAllConfigurations;
                }
            }
            // Reached for input that is not a ConfigurationType and for enum values other than K1,
            // K0 and Any; these are handed back unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
