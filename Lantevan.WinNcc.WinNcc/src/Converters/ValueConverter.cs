using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantevan.WinNcc.WinNcc.Converters
{
    /// <summary>
    /// Базовый класс однонаправленного конвертера значений с типизированными входом и выходом.
    /// </summary>
    /// <typeparam name="TIn">Тип исходного значения.</typeparam>
    /// <typeparam name="TOut">Тип результата.</typeparam>
    public abstract class ValueConverter<TIn, TOut> : IValueConverter
    {
        /// <summary>
        /// Преобразует значение типа <typeparamref name="TIn"/>; null передаётся, только если тип его допускает,
        /// значение другого типа даёт <see cref="DependencyProperty.UnsetValue"/>.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TIn || (value == null && default(TIn) == null))
            {
                return Convert((TIn)value, targetType, parameter, culture);
            }

            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Обратное преобразование не поддерживается.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Преобразует типизированное значение.
        /// </summary>
        protected abstract TOut Convert(TIn value, Type targetType, object parameter, CultureInfo culture);
    }
}
