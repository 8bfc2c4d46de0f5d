/*
 * Returns true for a grid cell only when all of these hold: at least three values of the expected
 * types, a column name made only of digits, a table entry flagged IsCAAvailability whose member
 * for that column reads "0", and a selected property in the ParametersAdditionRoles category.
 * Every other case returns false.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.License;

namespace Lantevan.WinNcc.WinNcc.Converters
{
	public class CAAvabilityConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (values == null || !values.Any() || values.Length < 3)
			{
				return false;
			}

			var table = values[0] as IEnumerable;
			var column = values[1] as GridColumnModel;
			var selectedProperty = values[2] as CustomLicenseProperty;

			if (table != null && column != null && selectedProperty != null)
			{
				// Only digit-only column names are checked, so "12" matches while "Name" or "1a"
				// do not.
				var licenseCaMemberRegex = new Regex(@"^\d+$");
				var columnMatch = licenseCaMemberRegex.IsMatch(column.Name);
				if (columnMatch)
				{
					var caProperty = table
						.OfType<CustomLicenseProperty>()
						.FirstOrDefault(x => x.IsCAAvailability);

					if (caProperty != null)
					{
						// The digit-only column name is also the key into the CA property's
						// members, so column "3" reads Members["3"].
						var caUsage = caProperty.Members[column.Name];
						var isTotalCA = caUsage.ToString() == "0";
						if (isTotalCA && selectedProperty.Category == Contracts.Enumerations.LicenseCategory.ParametersAdditionRoles)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
