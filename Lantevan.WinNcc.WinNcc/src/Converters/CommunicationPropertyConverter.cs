/*
 * Maps StringMetadata to a bool for binding and back. Convert uses bool.TryParse, so a
 * non-metadata value or a Value that is not "true" or "false" (case-insensitive) gives false.
 * ConvertBack wraps the bool in a new StringMetadata holding "true" or "false".
 */
using System;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.WinNcc.Converters
{
	public class CommunicationPropertyConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var metaData = value as StringMetadata;
			if (metaData != null)
			{
				bool result;
				bool.TryParse(metaData.Value, out result);
				return result;
			}

			return false;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (((bool)value) == false)
			{
				return new StringMetadata { Value = "false" };
			}

			return new StringMetadata { Value = "true" };
		}

		#endregion
	}
}
