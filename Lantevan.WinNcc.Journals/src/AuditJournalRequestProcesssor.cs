/*
 * Serves a journal data request from start to finish. It loads the journal definition from the
 * repository, turns the request's filter values into a plain dictionary, runs a new
 * AuditJournalQueryProcessor over the audit journal source, and wraps every returned value in a
 * metadata object keyed by property name. The repository and the injected connection belong to
 * this object and are disposed with it, and each per-request query processor reuses that
 * connection. Any failure, including a missing journal, reaches the caller as
 * JournalRequestProcessingException with the original exception as its inner exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using Unity;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Journals.Properties;
namespace Lantevan.WinNcc.Journals
{
    public class AuditJournalRequestProcesssor : IJournalRequestProcessor, IDisposable
    {
        private readonly SqlConnection connection;
        private readonly IJournalRepository repository;
        public AuditJournalRequestProcesssor(IJournalRepository repository, [Dependency("Journals")] SqlConnection connection)
        {
            this.repository = repository;
            this.connection = connection;
        }
        public void Dispose()
        {
            if (repository != null)
            {
                repository.Dispose();
            }
            if (connection != null)
            {
                connection.Dispose();
            }
        }
        public JournalDataDto GetData(JournalRequest request)
        {
            try
            {
                ActionJournal journal = repository.GetJournalById(request.JournalId);
                if (journal == null)
                {
                    throw new ObjectNotFoundException(string.Format(Resources.JournalNotFound, request.JournalId));
                }
                IDictionary<string, object> filterProperties = GetObjectDictionary(request);
                AuditJournalQueryProcessor processor = GetJournalQueryProcessor();
                IEnumerable<IDictionary<string, object>> records = processor.GetData(journal, filterProperties);
                IEnumerable<JournalRowDto> journalDto = GetMetadataDictionary(records);
                List<JournalRowDto> result = journalDto.ToList();
                return new JournalDataDto { FilteredJournalRows = result };
            }
            catch (Exception exc)
            {
                throw new JournalRequestProcessingException(string.Format(Resources.ErrorWithRequestToJournal), exc);
            }
        }
        private AuditJournalQueryProcessor GetJournalQueryProcessor()
        {
            IJournalSource source = JournalSources.AuditJournalSource;
            // The XML processor is given the name of the first column typed Xml in the audit
            // source, which is the same column type the query processor expands when it reads
            // rows.
            var xmlColumn = source.Columns.FirstOrDefault(column => column.Value == SqlDbType.Xml);
            return new AuditJournalQueryProcessor(source, new XmlPropertyProcessor(xmlColumn.Key), connection);
        }
        /// <summary>
        /// Each record becomes a JournalRowDto whose Properties map the record's keys to metadata.
        /// Strings become StringMetadata, and any other runtime type T becomes
        /// GenericMetadata&lt;T&gt;, built by reflection with the value as its constructor
        /// argument, so an int 7 yields a GenericMetadata&lt;int&gt; holding 7.
        /// </summary>
        private IEnumerable<JournalRowDto> GetMetadataDictionary(IEnumerable<IDictionary<string, object>> records)
        {
            List<JournalRowDto> list = new List<JournalRowDto>();
            foreach (IDictionary<string, object> record in records)
            {
                JournalRowDto journalRowDto = new JournalRowDto();
                foreach (KeyValuePair<string, object> field in record)
                {
                    BaseMetadata data;
                    Type type = field.Value.GetType();
                    if (type == typeof(string))
                    {
                        data = new StringMetadata { Value = field.Value.ToString() };
                    }
                    else
                    {
                        Type metadataType = typeof(GenericMetadata<>).MakeGenericType(type);
                        data = Activator.CreateInstance(metadataType, field.Value) as BaseMetadata;
                    }
                    // The as cast yields null when the built object is not a BaseMetadata, and
                    // that case is reported as an unsupported type.
                    if (data == null)
                    {
                        throw new InvalidCastException(string.Format(Resources.TypeNotSupportedForBaseMetadata, type.FullName));
                    }
                    journalRowDto.Properties.Add(field.Key, data);
                }
                list.Add(journalRowDto);
            }
            return list;
        }
        /// <summary>
        /// Copies the request's filter values and drops any whose GetValue returns null, so an
        /// unset filter field is left out rather than reaching the null check in the query
        /// processor's validation.
        /// </summary>
        private IDictionary<string, object> GetObjectDictionary(JournalRequest request)
        {
            Dictionary<string, object> retVal = new Dictionary<string, object>();
            foreach (var filterProperty in request.FilterProperties)
            {
                var value = filterProperty.Value.GetValue();
                if (value != null)
                {
                    retVal.Add(filterProperty.Key, value);
                }
            }
            return retVal;
        }
    }
}
