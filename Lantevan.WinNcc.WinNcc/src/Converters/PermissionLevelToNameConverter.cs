/*
 * Gives the localized name of a permission level that is held as a digit character, for display
 * only.
 */
using System;
using System.Globalization;
using Lantevan.WinNcc.WinNcc.Properties;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    public class PermissionLevelToNameConverter : ValueConverter<char?, string>
    {
        protected override string Convert(char? value, Type targetType, object parameter, CultureInfo culture)
        {
            // Digits '0' through '3' map in rising order to minimal, middle, maximum and special
            // permissions.
            switch (value)
            {
                case '0':
                {
                    return Resources.minimalPermissions;
                }

                case '1':
                {
                    return Resources.middlePermissions;
                }

                case '2':
                {
                    return Resources.maximumPermissions;
                }

                case '3':
                {
                    return Resources.specialPermissions;
                }
            }

            // Null or any other character, for example '4', falls through to this resource.
            return Resources.Settings2;
        }
    }
}
