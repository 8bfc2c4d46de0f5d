namespace Lantevan.WinNcc.UICommon.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// Преобразует количество в видимость: если value не больше 0, возвращается Visibility.Visible. 
    /// В противном случае возвращается Visibility.Collapsed
    /// </summary>
    public class CountToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Выполняет преобразование количества в тип Visibility
        /// </summary>
        /// <param name="value">Величина для преобразования.</param>
        /// <param name="targetType">Тип возвращаемого значения.</param>
        /// <param name="parameter">Doesn't use.</param>
        /// <param name="culture">Doesn't use.</param>
        /// <returns>Визуальное отображение поля.</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or any value that is not a boxed int, such as a
            // long or a string.
            var count = (int)value;
            // The result is inverted: a count of 0 or less gives Visible, so this suits
            // placeholders such as "no items", e.g. 0 → Visible and 3 → Collapsed.
            return count > 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Не используется
        /// </summary>
        /// <param name="value">Doesn't use.</param>
        /// <param name="targetType">Doesn't use.</param>
        /// <param name="parameter">Doesn't use.</param>
        /// <param name="culture">Doesn't use.</param>
        /// <returns>Doesn't use.</returns>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter.
            throw new NotSupportedException();
        }

        #endregion
    }

}
