using System;
using System.Globalization;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Converters
{
    /// <summary>
    /// Конвертер выведенных объектов по формату "{Тип} {Выведенное кол-во}/{Доступное кол-во}".
    /// </summary>
    public class UsedLicenseObjectMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// Конвертировать значение.
        /// </summary>
        /// <param name="values"> Массив значений. </param>
        /// <param name="targetType"> Тип целевого значения. </param>
        /// <param name="parameter"> Параметры конвертера. </param>
        /// <param name="culture"> Культура локализации. </param>
        /// <returns> Сконвертированное значение. </returns>
        public Object Convert(Object[] values, Type targetType, Object parameter, CultureInfo culture)
        {
            var isUnlimited = false;
            var valueToShow = 0;
            // values[0] is the label. When it is null the converter returns an empty string.
            if (values[0] == null)
            {
                return String.Empty;
            }

            // values[1] is the limit. A plain int always counts as limited, and a LicenseValue
            // decides for itself. Anything else, including null, counts as unlimited, and then
            // only the label is shown.
            if (values[1] is int)
            {
                valueToShow = (int) values[1];
            }
            else if (values[1] is LicenseValue)
            {
                isUnlimited = (values[1] as LicenseValue).IsUnlimited;
                valueToShow = (values[1] as LicenseValue).IntValue;
            }
            else
            {
                isUnlimited = true;
            }

            if (!isUnlimited)
            {
                // UsingCount receives the label as {0} and the number as {1}.
                return String.Format(Resources.UsingCount, values[0], valueToShow);
            }

            return values[0].ToString();
        }

        /// <summary>
        /// Конвертировать значение обратно.
        /// </summary>
        /// <param name="value"> Конвертируемое значение. </param>
        /// <param name="targetTypes"> Тип целевого значения. </param>
        /// <param name="parameter"> Параметры конвертера. </param>
        /// <param name="culture"> Культура локализации. </param>
        /// <returns> Обратно сконвертированное значение для источника. </returns>
        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
