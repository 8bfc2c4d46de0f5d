/*
 * Turns a journal request into one SQL query over the journal source and returns its rows as
 * dictionaries of typed values. GetData stores the journal, its property descriptions and the
 * filter in fields, checks the filter, then has the two property processors append each filter
 * value and each fixed property value to a shared query builder and parameter list before running
 * the query. A key that names a source column goes to the simple processor, and any other key goes
 * to the XML processor. Rows are read back column by column, with the XML column expanded into
 * separate properties. Because per-call state lives in fields, one instance must not serve two
 * overlapping GetData calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using System.Text;
using Unity;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Journals.Properties;
namespace Lantevan.WinNcc.Journals
{
    internal class AuditJournalQueryProcessor
    {
        private readonly SqlConnection connection;
        private readonly IJournalSource journalSource;
        private readonly IPropertyProcessor simplePropertyProcessor;
        private readonly IPropertyProcessor xmlPropertyProcessor;
        /// <summary>
        /// These three fields are set at the start of each GetData call and are read by validation,
        /// query building and row reading. They are not cleared afterwards.
        /// </summary>
        private IDictionary<string, object> filterProperties;
        private ActionJournal journal;
        private IDictionary<string, JournalPropertyDescription> journalDescription;
        public AuditJournalQueryProcessor(IJournalSource journalSource, IPropertyProcessor xmlPropertyProcessor, [Dependency("Journals")] SqlConnection connection)
        {
            this.connection = connection;
            // Plain columns go through a SimplePropertyProcessor created here, while the XML
            // processor is supplied by the caller.
            simplePropertyProcessor = new SimplePropertyProcessor();
            this.xmlPropertyProcessor = xmlPropertyProcessor;
            this.journalSource = journalSource;
        }
        public IEnumerable<IDictionary<string, object>> GetData(ActionJournal journal, IDictionary<string, object> filterProperties)
        {
            this.filterProperties = filterProperties;
            this.journal = journal;
            journalDescription = journal.Properties;
            // Validation runs before any SQL is built, so a null value, an unknown key or a
            // wrongly typed value throws JournalRequestProcessingException without touching the
            // database.
            ValidateFilterProperties();
            StringBuilder queryString = new StringBuilder();
            List<SqlParameter> parameters = new List<SqlParameter>();
            // The builder and the list are filled in place, and each processor appends its own
            // text together with the parameters that text refers to.
            GenerateQueryStringAndParametersList(queryString, parameters);
            return ExecuteQuery(queryString, parameters);
        }
        /// <summary>
        /// This method is virtual so a derived class can change how the XML column text becomes a
        /// property dictionary; the base version reads it as EnvelopeProperties through the shared
        /// XML serializer.
        /// </summary>
        protected virtual IDictionary<string, object> GetDictionaryFromXml(string xml)
        {
            return SerializerHelper.XmlSerializer.Deserialize<EnvelopeProperties>(xml);
        }
        private IEnumerable<IDictionary<string, object>> ExecuteQuery(StringBuilder queryString, IEnumerable<SqlParameter> parameters)
        {
            // The connection is opened only when it is not already open, but the finally block
            // below closes it whether or not this call opened it.
            OpenDirectConnection(connection);
            // The command is bound to the same connection and is given 60 * 10 = 600 as its
            // timeout value.
            SqlCommand command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 60 * 10);
            command.CommandText = queryString.ToString();
            foreach (SqlParameter parameter in parameters)
            {
                command.Parameters.Add(parameter);
            }
            try
            {
                // All rows are copied into a list before the reader and connection close, so the
                // returned sequence can still be enumerated after this method returns.
                List<IDictionary<string, object>> records = new List<IDictionary<string, object>>();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        IDictionary<string, object> record = GetRecordFromSqlReader(reader);
                        records.Add(record);
                    }
                }
                return records;
            }
            finally
            {
                // The connection is closed through the command even when reading throws, so a
                // failed query does not leave the shared connection open.
                command.Connection.Close();
            }
        }
        private void GenerateQueryStringAndParametersList(StringBuilder queryString, IList<SqlParameter> parameters)
        {
            const string BaseQuery = @"
SELECT DISTINCT 
    ID,
    AccountName,
    EventTime,
    EventType,
    EventState,
    SourceName,
    SourceIdentifierString,
    ObjectType,
    ParticipantsCount,
    ParticipantName,
    ParticipantDomainModel,
    ParticipantIdentifierString,
    SourceIdentifier,
    ParticipantIdentifier
FROM {0}
";
            // The source name fills the {0} placeholder after FROM, and all later text comes from
            // the property processors.
            string query = string.Format(BaseQuery, journalSource.Name);
            queryString.Append(query);
            foreach (var item in filterProperties)
            {
                // Routing depends only on membership in the column map, so a key missing from
                // journalSource.Columns is handed to the XML processor.
                if (journalSource.Columns.ContainsKey(item.Key))
                {
                    simplePropertyProcessor.Process(item.Key, item.Value, queryString, parameters);
                }
                else
                {
                    xmlPropertyProcessor.Process(item.Key, item.Value, queryString, parameters);
                }
            }
            // Properties that are not marked IsUsedInFilter but do carry a FixedPropertyValue are
            // appended like filters with the same routing, so they narrow every query on this
            // journal regardless of the request.
            foreach (var item in journalDescription.Where(item => !item.Value.IsUsedInFilter && item.Value.FixedPropertyValue != null))
            {
                if (journalSource.Columns.ContainsKey(item.Key))
                {
                    simplePropertyProcessor.Process(item.Key, item.Value.FixedPropertyValue.GetValue(), queryString, parameters);
                }
                else
                {
                    xmlPropertyProcessor.Process(item.Key, item.Value.FixedPropertyValue.GetValue(), queryString, parameters);
                }
            }
        }
        /// <summary>
        /// Builds one record that holds only properties named in the journal description, walking
        /// the source's columns in the column map's order.
        /// </summary>
        private IDictionary<string, object> GetRecordFromSqlReader(SqlDataReader reader)
        {
            Dictionary<string, object> record = new Dictionary<string, object>();
            foreach (KeyValuePair<string, SqlDbType> column in journalSource.Columns)
            {
                object value = reader.GetValue(reader.GetOrdinal(column.Key));
                // The XML column is expanded into one entry for each XML property the journal
                // describes, and any other XML properties are dropped.
                if (column.Value == SqlDbType.Xml)
                {
                    var xml = GetDictionaryFromXml(value.ToString());
                    foreach (var item in xml.Where(item => journalDescription.ContainsKey(item.Key)))
                    {
                        record.Add(item.Key, item.Value);
                    }
                }
                else if (!record.ContainsKey(column.Key))
                {
                    // A plain column is skipped if an earlier XML column already supplied the same
                    // key. Otherwise it is kept only when the journal describes it, after
                    // conversion to the described type.
                    if (journalDescription.ContainsKey(column.Key))
                    {
                        var typedResult = GetTypedResult(column.Key, value);
                        record.Add(column.Key, typedResult);
                    }
                }
            }
            return record;
        }
        /// <summary>
        /// Converts a raw database value to the type named by the property's PropetyType string. An
        /// enum type is built from the stored number, so a stored 2 becomes the member whose value
        /// is 2. Other types go through Convert.ChangeType only when the runtime type differs, so a
        /// short 5 read for a described Int32 becomes the int 5.
        /// </summary>
        private object GetTypedResult(string propertyName, object propertyValue)
        {
            string strType = journalDescription[propertyName].PropetyType;
            object result = propertyValue;
            Type type = Type.GetType(strType);
            if (type != null && type.IsEnum)
            {
                result = Enum.ToObject(type, propertyValue);
            }
            else if (type != propertyValue.GetType())
            {
                result = Convert.ChangeType(propertyValue, type);
            }
            return result;
        }
        private void OpenDirectConnection(SqlConnection connection)
        {
            if (connection != null && connection.State != ConnectionState.Open)
            {
                connection.Open();
            }
        }
        /// <summary>
        /// Throws on the first failing entry, so entries after it are not checked.
        /// </summary>
        private void ValidateFilterProperties()
        {
            foreach (var item in filterProperties)
            {
                if (item.Value == null)
                {
                    throw new JournalRequestProcessingException(string.Format(Resources.PropertyCannotBeNull, item.Key));
                }
                JournalPropertyDescription property;
                // TryGetValue leaves property null for an unknown key, and that leads to the
                // not-found error, which names the journal id.
                journalDescription.TryGetValue(item.Key, out property);
                if (property == null)
                {
                    throw new JournalRequestProcessingException(string.Format(Resources.PropertyNotFoundInJournalDescription, item.Key, journal.Id));
                }
                Type providedType = item.Value.GetType();
                Type requiredType = Type.GetType(property.PropetyType);
                // A pair of DateTime values is accepted for a DateTime property as a range, and
                // applying the range is left to the property processor.
                if (providedType == typeof(Tuple<DateTime, DateTime>) && requiredType == typeof(DateTime))
                {
                    continue;
                }
                // An enum property may be filtered by an array of its values, as the client's event
                // filter sends the checked AuditEventType values of the journal's groups.
                if (providedType.IsArray && providedType.GetElementType() == requiredType)
                {
                    continue;
                }
                // Otherwise types must match exactly; derived or convertible types are rejected.
                if (providedType != requiredType)
                {
                    throw new JournalRequestProcessingException(string.Format(Resources.PropertyShouldHaveType, item.Key, property.PropetyType));
                }
            }
        }
    }
}
