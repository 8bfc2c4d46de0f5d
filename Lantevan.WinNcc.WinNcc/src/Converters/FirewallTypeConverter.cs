/*
 * Turns a SelectedFirewall value into its localized display text from the project resources, one
 * resource per listed enum member; converting back is not supported.
 */
using System;
using System.Windows.Data;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.WinNcc.Properties;

namespace Lantevan.WinNcc.WinNcc.Converters
{
	public class FirewallTypeConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if (value is SelectedFirewall)
			{
				var firewall = (SelectedFirewall) value;
				switch (firewall)
				{
					case SelectedFirewall.Coordinator:
						return Resources.coordinatorAsFirewall;
					case SelectedFirewall.DynamicNAT:
						return Resources.withDynamicNAT;
					case SelectedFirewall.StaticNAT:
						return Resources.withStaticNAT;
					case SelectedFirewall.RequestOnIPServer:
						return Resources.accordingToParametersOfIPAddressServerOfClient;
					case SelectedFirewall.None:
						return Resources.DoNotUse;
				}
			}

			// A value of another type, or an enum value outside the listed cases, passes through
			// unchanged.
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
