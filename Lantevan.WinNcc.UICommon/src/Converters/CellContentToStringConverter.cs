/*
 * Turns a journal cell value into display text for WPF bindings. Convert unpacks an optional
 * (property name, row proxy) tuple from the converter parameter and passes it with the value to
 * GetString, which chooses the text by the value's runtime type. For string cells, participant
 * columns can show a localized participant count, and empty identifier strings fall back to
 * GetLegacyIdentifier. That method rebuilds a hexadecimal network/ray pair from a numeric row
 * property. NetworkNumber is settable state read only by that fallback.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Journals;

namespace Lantevan.WinNcc.UICommon.Converters
{
    /// <summary>
    /// Конвертер значения ячейки таблицы журнала в строку для отображения.
    /// </summary>
    public class CellContentToStringConverter : IValueConverter
    {
        /// <summary>
        /// Строка бесконечности.
        /// </summary>
        private const String InfinityString = "∞";

        /// <summary>
        /// Номер сети.
        /// </summary>
        public Int32 NetworkNumber
        {
            // Supplies the network part of a legacy identifier when the packed value's upper 16
            // bits are zero.
            get;
            set;
        }

        /// <summary>
        /// Метод, выполняющий конвертацию значения ячейки в строку для отображения. 
        /// </summary>
        /// <returns>
        /// Строка для отображения в ячейке.
        /// </returns>
        /// <param name="value"> Измененное значение ячейки. </param>
        /// <param name="culture"> Текущая культура. </param>
        /// <param name="parameter"> Дополнительные параметры. </param>
        /// <param name="targetType"> Целевой тип значения. </param>
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            String propertyName = null;
            JournalRowDtoProxy journalRowDtoProxy = null;
            // If the parameter is not this tuple, the name and row stay null, so only type-based
            // formatting applies and integers print in decimal.
            Tuple<String, Object> tuple = parameter as Tuple<String, Object>;
            if (tuple != null)
            {
                propertyName = tuple.Item1;
                journalRowDtoProxy = tuple.Item2 as JournalRowDtoProxy;
            }

            return GetString(propertyName, value, journalRowDtoProxy);
        }

        /// <summary>
        /// Метод, выполняющий обратную конвертацию.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Получить значение устройства в формате Legacy.
        /// </summary>
        /// <param name="propertyName"> Имя значения свойства. </param>
        /// <param name="journalRowDtoProxy"> Дескриптор строки журнала. </param>
        private String GetLegacyIdentifier(String propertyName, JournalRowDtoProxy journalRowDtoProxy)
        {
            // An empty or whitespace object type means the row cannot be classified, so the
            // identifier is left blank.
            String objectDomainModelString = journalRowDtoProxy.Properties["ObjectType"].GetValue().ToString();
            if (String.IsNullOrWhiteSpace(objectDomainModelString))
            {
                return String.Empty;
            }

            // Enum.Parse throws if the text does not name a DomainModel member.
            var objectDomainModel = (DomainModel)Enum.Parse(typeof(DomainModel), objectDomainModelString);
            String propertyValue = (String)journalRowDtoProxy.Properties[propertyName].GetValue();

            // HasFlag on the fixed mask succeeds only when every bit of the row's object type lies
            // inside that mask; other object types yield an empty string.
            if (((DomainModel)0x100000000003EL).HasFlag(objectDomainModel))
            {
                int networkIndex;
                if (!int.TryParse(propertyValue, out networkIndex))
                    return String.Empty;

                // The packed integer holds the ray in the low 16 bits and the network in the high
                // 16 bits: 0x00020005 gives ray 5 and network 2, shown as "0002 0005".
                int rayNumber = networkIndex & 0xFFFF;
                long networkNumber = (networkIndex & 0xFFFF0000) >> 16;

                if (propertyName == "ParticipantIdentifier")
                {
                    var participantDomainModel =
                        (DomainModel) Enum.Parse(typeof (DomainModel),
                            journalRowDtoProxy.Properties["ParticipantDomainModel"].GetValue().ToString());

                    // For a SystemUser participant only the ray is shown, e.g. "0005".
                    if (participantDomainModel == DomainModel.SystemUser)
                    {
                        return String.Format("{0:X4}", rayNumber);
                    }
                }
                // A zero network part is replaced by NetworkNumber: with NetworkNumber 3 and value
                // 7 the text is "0003 0007".
                return String.Format("{0:X4} {1:X4}", networkNumber > 0 ? networkNumber : this.NetworkNumber, rayNumber);
            }

            return String.Empty;
        }

        /// <summary>
        /// Получить строку для ячейки по значению ячейки и по имени свойства. 
        /// </summary>
        /// <param name="propertyName"> Имя свойства. </param>
        /// <param name="data"> Значение ячейки. </param>
        /// <param name="journalRowDtoProxy"> Дескриптор строки журнала. </param>
        private String GetString(String propertyName, Object data, JournalRowDtoProxy journalRowDtoProxy)
        {
            if (data is String)
            {
                if (journalRowDtoProxy != null)
                {
                    // This runs before the legacy fallback below, so with more than one
                    // participant the count text wins even when the identifier string is empty.
                    if (propertyName == "ParticipantName" || propertyName == "ParticipantIdentifierString")
                    {
                        var participantsCount = (int)journalRowDtoProxy.Properties["ParticipantsCount"].GetValue();
                        if (participantsCount > 1)
                        {
                            return String.Format("{0} {1}", participantsCount,
                                LocalizationManager.Current.GetPlural(participantsCount, Resources.ObjectPlural));
                        }
                    }
                }

                // An empty identifier string is rebuilt from the matching numeric property, which
                // drops the "String" suffix from the column name.
                if ((journalRowDtoProxy != null) && (propertyName == "SourceIdentifierString") && (data.ToString()==string.Empty))
                {
                    return GetLegacyIdentifier("SourceIdentifier", journalRowDtoProxy);
                }

                if ((journalRowDtoProxy != null) && (propertyName == "ParticipantIdentifierString") && (data.ToString()==string.Empty))
                {
                    return GetLegacyIdentifier("ParticipantIdentifier", journalRowDtoProxy);
                }

                return data.ToString();                
            }

            if (data is DateTime)
            {
                return data.ToString();
            }

            if (data is Boolean)
            {
                return propertyName == "HasEnvelopeContent"
                           ? Resources.Save
                           : data.ToString();
            }

            if (data is Int32)
            {
                // With a row present, integers print as at least four hex digits, so 255 becomes
                // "00FF".
                return journalRowDtoProxy == null ? data.ToString() : ((Int32)data).ToString("X4");
            }

            if (data is Enum)
            {
                return EnumHelper.GetResourceDescription((Enum)data);
            }

            // Null reaches this point because every "is" test above is false for null; it is shown
            // as the infinity sign.
            if (data == null)
            {
                return InfinityString;
            }

            // Any other type produces an empty cell.
            return String.Empty;
        }
    }
}
