namespace Lantevan.WinNcc.UICommon.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Преобразует целое число в флажок: 0 - false, любое другое число - true; обратно true - 1, false - 0.
    /// </summary>
    public class IntToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-numeric value leaves the box unchecked.
            return value != null && System.Convert.ToInt64(value, culture) != 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int result = value is bool && (bool)value ? 1 : 0;
            Type type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return type == typeof(object) ? result : System.Convert.ChangeType(result, type, culture);
        }
    }
}
