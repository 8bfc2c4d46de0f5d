/*
 * Runs a filtered query against one journal source and returns the rows as dictionaries keyed by
 * journal property names. GetData stores the journal, its property descriptions and the filter in
 * fields, then validates the filter. It builds SQL limited to 10000 rows, passing each property to
 * the simple processor when it names a real column and to the XML processor otherwise, and then
 * executes it. Each row keeps only described properties: plain columns are converted to the
 * described type, and the XML column is deserialised so its described entries can be merged in.
 * ExistData uses none of that state; both queries open the shared connection when needed and close
 * it afterwards.
 */
namespace Lantevan.WinNcc.Journals
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Journals.Properties;

    /// <summary>
    /// Обработчик запроса к журналу конвертов.
    /// </summary>
    internal class JournalQueryProcessor
    {
        /// <summary>
        /// Соединение с ДБ.
        /// </summary>
        private readonly SqlConnection connection;

        /// <summary>
        /// Журнал.
        /// </summary>
        private readonly IJournalSource journalSource;

        /// <summary>
        /// Процессор простых фильтруемых свойств, не являющихся аттрибутами конверта.
        /// </summary>
        private readonly IPropertyProcessor simplePropertyProcessor;

        /// <summary>
        /// Процессор XML фильтруемых свойств.
        /// </summary>
        private readonly IPropertyProcessor xmlPropertyProcessor;

        /// <summary>
        /// Словарь свойств фильтра.
        /// </summary>
        private IDictionary<string, object> filterProperties;

        /// <summary>
        /// Журнал.
        /// </summary>
        private EnvelopeJournal journal;

        /// <summary>
        /// Словарь со свойствами журнала.
        /// </summary>
        private IDictionary<string, JournalPropertyDescription> journalDescription;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="journalSource">Источник журнала.</param>
        /// <param name="xmlPropertyProcessor">Обработчик xml фильтруемых свойств.</param>
        /// <param name="connection">Соединение с ДБ.</param>
        public JournalQueryProcessor(IJournalSource journalSource, IPropertyProcessor xmlPropertyProcessor, SqlConnection connection)
        {
            // The simple processor is always created here; only the XML one is supplied by the
            // caller.
            this.connection = connection;
            this.simplePropertyProcessor = new SimplePropertyProcessor();
            this.xmlPropertyProcessor = xmlPropertyProcessor;
            this.journalSource = journalSource;
        }

        /// <summary>
        /// For types 1 and 2, builds "SELECT TOP 1 ID ... WHERE EnvelopeRecordTypeId = 1 OR
        /// EnvelopeRecordTypeId = 2"; with no types there is no WHERE, so any row counts. The ids
        /// are written into the text, not passed as parameters.
        /// </summary>
        public bool ExistData(IEnumerable<int> envelopeRecordTypes)
        {
            var strBuilder = new StringBuilder();
            strBuilder.Append("SELECT TOP 1 ID FROM [Journal].[EnvelopeRecord]");
            foreach (var envelopeRecordType in envelopeRecordTypes)
            {
                // On the first pass no WHERE exists yet, so it is added; later passes join with
                // OR.
                strBuilder.Append((strBuilder.ToString().Contains("WHERE")) ? " OR " : " WHERE ");
                strBuilder.Append(string.Format(" EnvelopeRecordTypeId = {0} ", envelopeRecordType));
            }
            
            // Opens the connection only if it is not already open; the finally below closes it
            // again, so the connection is closed after each call.
            OpenDirectConnection(this.connection);
            using (var command = SqlHelper.CreateCommandWithSpecificTimeout(this.connection, 600))
            {
                command.CommandText = strBuilder.ToString();

                try
                {
                    // ExecuteScalar gives null when the query returns no row, so a non-null result
                    // means at least one matching record exists.
                    var scalar = command.ExecuteScalar();
                    return scalar!=null;
                }
                finally
                {
                    command.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Получение данных журнала
        /// </summary>
        /// <param name="journal">Журнал.</param>
        /// <param name="filterProperties">Словарь со свойствами фильтра</param>
        /// <returns>Данные журнала</returns>
        public IEnumerable<IDictionary<string, object>> GetData(
            EnvelopeJournal journal, IDictionary<string, object> filterProperties)
        {
            // Every private step below reads these fields, so they must be set before validation
            // and generation; each call overwrites those of the previous call.
            this.filterProperties = filterProperties;
            this.journal = journal;
            this.journalDescription = journal.Properties;

            // Runs before any SQL is built, so a bad filter throws
            // JournalRequestProcessingException without touching the database.
            this.ValidateFilterProperties();

            var queryString = new StringBuilder();
            var parameters = new List<SqlParameter>();

            this.GenerateQueryStringAndParamteresList(queryString, parameters);

            return this.ExecuteQuery(queryString, parameters);
        }

        /// <summary>
        /// Получение словаря из xml.
        /// </summary>
        /// <param name="xml">Xml для десериализации.</param>
        /// <returns>Словарь со свойствами</returns>
        protected virtual IDictionary<string, object> GetDictionaryFromXml(string xml)
        {
            // The deserialised EnvelopeProperties is itself used as the name-to-value dictionary;
            // because the method is virtual, a derived class can replace how the XML column is
            // parsed.
            var envelopeProperties = SerializerHelper.XmlSerializer.Deserialize<EnvelopeProperties>(xml, null);
            return envelopeProperties;
        }

        /// <summary>
        /// Выполнение запроса в БД.
        /// </summary>
        /// <param name="queryString">Строка запроса.</param>
        /// <param name="parameters">Список параметров.</param>
        /// <returns>данные из ДБ.</returns>
        private IEnumerable<IDictionary<string, object>> ExecuteQuery(
            StringBuilder queryString, IEnumerable<SqlParameter> parameters)
        {
            OpenDirectConnection(this.connection);
            using (var command = SqlHelper.CreateCommandWithSpecificTimeout(this.connection, 600))
            {                
                command.CommandText = queryString.ToString();

                foreach (var parameter in parameters)
                {
                    command.Parameters.Add(parameter);
                }

                // All rows are read into this list before the finally closes the connection, so
                // the returned data no longer needs the connection.
                var result = new List<IDictionary<string, object>>();

                try
                {
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var record = this.GetRecordFromSqlReader(reader);
                            result.Add(record);
                        }
                    }
                }
                finally
                {
                    command.Connection.Close();
                }

                return result;
            }
        }

        /// <summary>
        /// Генерация строки запроса в ДБ и списка параметров.
        /// </summary>
        /// <param name="queryString">Строка запроса.</param>
        /// <param name="parameters">Список параметров.</param>
        private void GenerateQueryStringAndParamteresList(StringBuilder queryString, IList<SqlParameter> parameters)
        {
            // At most 10000 rows are returned; the processors append their conditions after this
            // clause.
            string selectClause = string.Format("SELECT TOP 10000 * FROM {0}", this.journalSource.Name);
            queryString.Append(selectClause);

            // Обработка простых свойств
            foreach (KeyValuePair<string, object> item in this.filterProperties)
            {
                // A key that is a real column of the source goes to the simple processor; any
                // other key is handled as a property inside the XML column.
                if (this.journalSource.Columns.ContainsKey(item.Key))
                {
                    this.simplePropertyProcessor.Process(item.Key, item.Value, queryString, parameters);
                }
                else
                {
                    this.xmlPropertyProcessor.Process(item.Key, item.Value, queryString, parameters);
                }
            }

            // Обработка свойств, которые не входят в фильтр, но имеют фиксированное значение. 
            foreach (KeyValuePair<string, JournalPropertyDescription> journalDescription in
                this.journalDescription.Where(
                    item => !item.Value.IsUsedInFilter && item.Value.FixedPropertyValue != null))
            {
                // Properties that cannot be filtered on but have a fixed value always constrain
                // the query, using the same column-or-XML routing.
                if (this.journalSource.Columns.ContainsKey(journalDescription.Key))
                {
                    this.simplePropertyProcessor.Process(
                        journalDescription.Key,
                        journalDescription.Value.FixedPropertyValue.GetValue(),
                        queryString,
                        parameters);
                }
                else
                {
                    this.xmlPropertyProcessor.Process(
                        journalDescription.Key,
                        journalDescription.Value.FixedPropertyValue.GetValue(),
                        queryString,
                        parameters);
                }
            }

            // Если в фильтре колонка в типом не указан явно и в журнале более одного типа
            // перечислям все записи с типами из журнала.
            if (this.journal.EnvelopeRecordTypes.Count() > 1 && !this.filterProperties.ContainsKey("EnvelopeType"))
            {
                // Runs only when the journal has more than one record type and the filter gives
                // none; rows are then limited to the journal's types through an int array, e.g.
                // types 1 and 3 give {1, 3}. The array is added after validation, so it is never
                // checked against the description.
                this.simplePropertyProcessor.Process(
                    "EnvelopeType",
                    this.journal.EnvelopeRecordTypes.Select(item => (int)item.EnvelopeType).ToArray(),
                    queryString,
                    parameters);
            }
        }

        /// <summary>
        /// Создает словарь записей из результатов запроса.
        /// </summary>
        /// <param name="reader">Reader с результатами запроса к ДБ.</param>
        /// <returns>Словарь записей, где ключ - имя свойства, значение - значение свойства.</returns>
        private IDictionary<string, object> GetRecordFromSqlReader(SqlDataReader reader)
        {
            // Only columns declared by the source are read, each by name; a declared column that
            // is missing from the result set makes GetOrdinal throw.
            var filteredProperties = new Dictionary<string, object>();
            
            foreach (var column in this.journalSource.Columns)
            {
                object sqlValue = reader.GetValue(reader.GetOrdinal(column.Key));

                // Столбец типа Xml - разбираем файлы.
                if (column.Value == SqlDbType.Xml)
                {
                    // A NULL XML column adds nothing to the row.
                    if (sqlValue is DBNull)
                    {
                        continue;
                    }

                    IDictionary<string, object> rowsDictionary = this.GetDictionaryFromXml(sqlValue.ToString());

                    // Only XML entries whose names appear in the journal description are kept.
                    foreach (var value in rowsDictionary.Where(item => this.journalDescription.ContainsKey(item.Key)))
                    {
                        filteredProperties.Add(value.Key, value.Value);
                    }
                }
                else
                {
                    // A plain column is taken only if it is described and no value for its name
                    // was supplied already, e.g. by an XML column read earlier.
                    if (!filteredProperties.ContainsKey(column.Key) && this.journalDescription.ContainsKey(column.Key))
                    {
                        object typedResult = this.GetTypedResult(column.Key, sqlValue);
                        filteredProperties.Add(column.Key, typedResult);
                    }
                }
            }

            return filteredProperties;
        }

        /// <summary>
        /// Преобразует объект к типу из описания журнала.
        /// </summary>
        /// <param name="propertyName">
        /// Имя свойства из описания фитра.
        /// </param>
        /// <param name="propertyValue">
        ///  Значение свойства.
        /// </param>
        /// <returns>
        /// Объект, преобразованный к типу из описания фильтра.
        /// </returns>
        private object GetTypedResult(string propertyName, object propertyValue)
        {
            // PropetyType holds a type name, which is resolved with Type.GetType.
            string typeString = this.journalDescription[propertyName].PropetyType;
            object typedPropertyValue = propertyValue;
            Type valueType = Type.GetType(typeString);
            if (valueType.IsEnum)
            {
                // Enums are built from the stored number, e.g. 2 becomes the member whose value is
                // 2.
                typedPropertyValue = Enum.ToObject(valueType, propertyValue);
            }
            else if (valueType != propertyValue.GetType())
            {
                // Other mismatches are converted, e.g. a short 3 read from the database becomes
                // the int 3 when the description says System.Int32; equal types pass through
                // unchanged.
                typedPropertyValue = Convert.ChangeType(propertyValue, valueType);
            }

            return typedPropertyValue;
        }

        /// <summary>
        /// Подключение к ДБ.
        /// </summary>
        /// <param name="connection">Соединение с ДБ.</param>
        private void OpenDirectConnection(SqlConnection connection)
        {
            // A null connection is simply skipped here.
            if (connection != null && connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }

        /// <summary>
        /// Проверка свойств фильтра на соответствие описанию.
        /// </summary>
        private void ValidateFilterProperties()
        {
            foreach (var filterProperty in this.filterProperties)
            {
                // Nulls are rejected first, because the type checks below call GetType on the
                // value.
                if (filterProperty.Value == null)
                {
                    throw new JournalRequestProcessingException(
                        string.Format(Resources.PropertyCannotBeNull, filterProperty.Key));
                }

                JournalPropertyDescription propertyDescription;
                // A filter key that the journal does not describe is rejected.
                this.journalDescription.TryGetValue(filterProperty.Key, out propertyDescription);
                if (propertyDescription == null)
                {
                    throw new JournalRequestProcessingException(string.Format(Resources.PropertyNotFoundInJournalDescription, filterProperty.Key, this.journal.Id));
                }

                var filterPropertyType = filterProperty.Value.GetType();
                var journalDescriptionPropertyType = Type.GetType(propertyDescription.PropetyType);

                // A DateTime property also accepts a (from, to) pair; this is the only accepted
                // type besides an exact match.
                if (filterPropertyType == typeof(Tuple<DateTime, DateTime>) &&
                    journalDescriptionPropertyType == typeof(DateTime))
                {
                    continue;
                }

                // Otherwise the runtime type must equal the described type exactly, so a derived
                // type or an array of the described type is refused.
                if (filterPropertyType != journalDescriptionPropertyType)
                {
                    throw new JournalRequestProcessingException(string.Format(Resources.PropertyShouldHaveType, filterProperty.Key, propertyDescription.PropetyType));
                }
            }
        }
    }
}
