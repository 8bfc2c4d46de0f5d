/*
 * Combines several bound values into one logical OR: true as soon as any is true, false when none
 * is or the array is empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantevan.WinNcc.WinNcc.Converters {

    public class MultipleBoolToSingleConverter : IMultiValueConverter {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            // Each element is unboxed to bool, so a null or non-bool value throws.
            foreach (bool item in values) {
                if (item) {
                    return true;
                }
            }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
