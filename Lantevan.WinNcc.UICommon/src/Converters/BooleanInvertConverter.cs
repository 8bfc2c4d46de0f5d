namespace Lantevan.WinNcc.UICommon.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Конвертер, преобразующий bool инвертируя значение
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanInvertConverter : IValueConverter
    {
        /// <summary>
        /// Конвертирует bool инвертируя значение 
        /// </summary>
        /// <param name="value">
        /// Исходное значение
        /// </param>
        /// <param name="targetType">
        /// Тип конвертации
        /// </param>
        /// <param name="parameter">
        /// параметр
        /// </param>
        /// <param name="culture">
        /// культура
        /// </param>
        /// <returns>
        /// возвращает инвертированное значение
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        /// <summary>
        /// Конвертирует bool инвертируя значение 
        /// </summary>
        /// <param name="value">
        /// Исходное значение
        /// </param>
        /// <param name="targetType">
        /// Тип конвертации
        /// </param>
        /// <param name="parameter">
        /// параметр
        /// </param>
        /// <param name="culture">
        /// культура
        /// </param>
        /// <returns>
        /// Оригинальное значение
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Inversion is its own inverse, so converting back uses the same operation.
            return Invert(value);
        }

        /// <summary>
        /// Инвертирует значение
        /// </summary>
        /// <param name="o">Значение</param>
        /// <returns>Инвертированное значение или DoNothing, если текущее значение
        /// неявляется Bool</returns>
        private static object Invert(object o)
        {
            if (o is bool)
            {
                return !(bool)o;
            }

            // DoNothing makes WPF keep the current target value for null or non-bool input instead
            // of setting one.
            return Binding.DoNothing;
        }
    }
}
