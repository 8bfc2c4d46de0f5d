/*
 * Binds a nullable char to a checkbox-style bool: true only when it equals the single-character
 * parameter; converting back returns that parameter character, or '2' when the parameter isn't one
 * character.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantevan.WinNcc.UICommon.Converters
{
	public class PermissionLevelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			char result;

			if (char.TryParse(parameter.ToString(), out result))
				return (char?)value == result;

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			char result;

			return char.TryParse(parameter.ToString(), out result) ? result : '2';
		}
	}
}
