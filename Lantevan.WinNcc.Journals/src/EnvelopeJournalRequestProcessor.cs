/*
 * Answers a journal request by loading the envelope journal by id and turning the request's filter
 * into a name-to-value dictionary. A JournalQueryProcessor then queries the envelope journal
 * source with that dictionary, and each resulting row's values are wrapped in metadata objects.
 * The database connection is taken from the repository once, in the constructor, and handed to
 * every query processor; Dispose releases both. Every failure inside GetData, including a missing
 * journal, reaches the caller as JournalRequestProcessingException, with the original exception as
 * the inner one.
 */
namespace Lantevan.WinNcc.Journals
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Contracts.Metadata;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.Journals;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.Journals.Properties;

    /// <summary>
    /// Процессор запросов к журналу конвертов.
    /// </summary>
    public class EnvelopeJournalRequestProcessor : IJournalRequestProcessor
    {
        /// <summary>
        /// Соединение с ДБ.
        /// </summary>
        private readonly SqlConnection connection;

        /// <summary>
        /// Репозиторий журнала.
        /// </summary>
        private readonly IJournalRepository repository;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Репозиторий журнала.</param>
        public EnvelopeJournalRequestProcessor(IJournalRepository repository)
        {
            // The repository must not be null, because GetSqlConnection is called on it right
            // away.
            this.repository = repository;            
                this.connection = repository.GetSqlConnection();
        }

        /// <summary>
        /// Освобождение ресурсов.
        /// </summary>
        public void Dispose()
        {
            // The repository and the connection are disposed separately, each only when non-null.
            if (this.repository != null)
            {
                this.repository.Dispose();
            }
            if(connection!=null)
            {
                connection.Dispose();
            }
        }

        /// <summary>
        /// Получить отфильтрованные данные из журнала
        /// </summary>
        /// <param name="request">Запрос к журналу.</param>
        /// <returns>Данные из журнала</returns>
        public JournalDataDto GetData(JournalRequest request)
        {
            try
            {
                EnvelopeJournal envelopeJournal = this.repository.GetEnvelopeJournal(request.JournalId);
                if (envelopeJournal == null)
                {
                    throw new ObjectNotFoundException(string.Format(Resources.JournalNotFound, request.JournalId));
                }

                // Filter entries whose value is null have already been dropped here.
                IDictionary<string, object> objectDictionary = this.GetObjectDictionary(request);
                // A new query processor is created on each call; it keeps the filter and journal
                // of this call in its own fields.
                JournalQueryProcessor journalQueryProcessor = this.GetJournalQueryProcessor();

                IEnumerable<IDictionary<string, object>> journalData = journalQueryProcessor.GetData(envelopeJournal, objectDictionary);
                IEnumerable<JournalRowDto> filteredJournalRows = this.GetMetadataDictionary(journalData);
                // Reports whether the journal holds any rows at all, judged only by its record
                // types and not by the filter, so an empty filtered result can be told apart from
                // an empty journal.
                bool existJournalRows = journalQueryProcessor.ExistData(envelopeJournal.EnvelopeRecordTypes.Select(x => (int)x.EnvelopeType));
                return new JournalDataDto
                           {
                               FilteredJournalRows = filteredJournalRows.ToList(), 
                               ExistJournalRows = existJournalRows
                           };
            }
            catch (Exception ex)
            {
                throw new JournalRequestProcessingException(string.Format(Resources.ErrorWithRequestToJournal), ex);
            }
        }

        /// <summary>
        /// Создание объекта JournalQueryProcessor.
        /// </summary>
        /// <returns>Созданный объект</returns>
        private JournalQueryProcessor GetJournalQueryProcessor()
        {
            // The first Xml-typed column of the envelope journal source names the column the XML
            // processor works on; the query processor routes to it every property that is not a
            // plain column.
            IJournalSource journalSource = JournalSources.EnvelopeJournalSource;
            var xmlColumn = journalSource.Columns.FirstOrDefault(item => item.Value == SqlDbType.Xml);
            return new JournalQueryProcessor(journalSource, new XmlPropertyProcessor(xmlColumn.Key), this.connection);
        }

        /// <summary>
        /// Формирование словаря с метаданными колонок журнала.
        /// </summary>
        /// <param name="records">Список словарей строк журнала.</param>
        /// <returns>Список словарей с метаданными колонок журнала.</returns>
        /// <exception cref="System.InvalidCastException">
        /// Type {0} not support cast for base metadata.
        /// </exception>
        private IEnumerable<JournalRowDto> GetMetadataDictionary(
            IEnumerable<IDictionary<string, object>> records)
        {
            // Builds every row eagerly into a list. Strings become StringMetadata; any other
            // runtime type T becomes GenericMetadata<T>, built by reflection with the value as its
            // constructor argument, e.g. an int 5 gives GenericMetadata<int>(5).
            var journalRows = new List<JournalRowDto>();

            foreach (IDictionary<string, object> record in records)
            {
                var journalRowDtos = new JournalRowDto();
                foreach (KeyValuePair<string, object> item in record)
                {
                    Type type = item.Value.GetType();
                    BaseMetadata metadataValue;
                    if (type == typeof(string))
                    {
                        var valueType = new StringMetadata { Value = item.Value.ToString() };
                        metadataValue = valueType;
                    }
                    else
                    {
                        Type genericType = typeof(GenericMetadata<>).MakeGenericType(type);
                        // The as cast gives null if the constructed type does not derive from
                        // BaseMetadata, which the check below turns into InvalidCastException.
                        metadataValue = Activator.CreateInstance(genericType, item.Value) as BaseMetadata;
                    }

                    if (metadataValue == null)
                    {
                        throw new InvalidCastException(string.Format(Resources.TypeNotSupportedForBaseMetadata, type.FullName));
                    }

                    // Keys keep the journal property names produced by the query processor.
                    journalRowDtos.Properties.Add(item.Key, metadataValue);
                }

                journalRows.Add(journalRowDtos);
            }

            return journalRows;
        }

        /// <summary>
        /// Формирует словарь со свойствами фильтра.
        /// </summary>
        /// <param name="request">Запрос к журналу.</param>
        /// <returns>Словарь со свойствами фильтра</returns>
        private IDictionary<string, object> GetObjectDictionary(JournalRequest request)
        {
            var dictionary = new Dictionary<string, object>();

            foreach (var propertyValue in request.FilterProperties)
            {
                var value = propertyValue.Value.GetValue();
                // Null values are left out, so an unset filter field does not constrain the query
                // and never reaches the query processor's null check.
                if (value != null)
                {
                    dictionary.Add(propertyValue.Key, value);
                }
            }

            return dictionary;
        }
    }
}
