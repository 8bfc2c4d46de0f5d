/*
 * Binds a StringMetadata flag to a boolean in both directions. "H" reads as true, while every
 * other value, a null, or a non-StringMetadata input reads as false. ConvertBack builds a new
 * StringMetadata holding "H" for true and "P" for false.
 */
using System;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class OpenInternetPropertyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var stringValue = value as StringMetadata;
            if (stringValue != null)
            {
                switch (stringValue.Value)
                {
                    case "H":
                        return true;
                    case "P":
                        return false;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs a bool, so a null or any other type throws here.
            if ((bool)value)
            {
                return new StringMetadata { Value = "H" };
            }
            else
            {
                return new StringMetadata { Value = "P" };
            }
        }
    }
}
