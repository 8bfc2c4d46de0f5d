/*
 * Converts a bound int or decimal to a nullable decimal, or to int when the target type is int,
 * which truncates (3.7m becomes 3). Null, the "not limited" resource text or the parameter text
 * become null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Converters
{
	public class DecimalToIntConverter : IValueConverter
	{
		private static readonly string InfiniteValue = Resources.NotLimited;

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			decimal? result;

			if ((value == null) || (value.Equals(InfiniteValue)))
				result = null;
			else if ((parameter != null) && (value.ToString().Equals(parameter)))
				result = null;
			else if (value is int)
				result = (int) value;
			else if (value is decimal)
				result = (decimal?) value;
			else
				throw new NotSupportedException();

			if ((targetType == typeof(int)) && result.HasValue)
				return (int) result.Value;

			// When the target isn't int, the result stays a nullable decimal, even for int input.
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var decimalValue = (decimal?) value;

			if (decimalValue.HasValue)
				return (int) decimalValue.Value;

			if (parameter != null)
				return System.Convert.ToInt32(parameter);

			return null;
		}
	}
}
