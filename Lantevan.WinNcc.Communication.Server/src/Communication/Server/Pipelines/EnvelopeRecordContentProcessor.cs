/*
 * Loads stored envelope record content by id from the journal repository and wraps it in a
 * FileStreamData for the given session. When no content is found, it returns an object with
 * HasContent false and no name or stream, instead of null.
 */
using System;
using System.IO;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Edm.Repositories;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Процессор контента EnvelopeRecordContent обмена документами
    /// </summary>
    public class EnvelopeRecordContentProcessor
    {
        private readonly IJournalRepository repository;

        /// <summary>
        /// Конструктор класса EnvelopeRecordContentProcessor
        /// </summary>
        /// <param name="repository">Слой репозитория EDM</param>
        public EnvelopeRecordContentProcessor(IJournalRepository repository)
        {
            // The repository is checked at construction so GetEnvelopeRecordContent can use it
            // without a null check.
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            this.repository = repository;
        }

        /// <summary>
        /// Получение контента из БД
        /// </summary>
        /// <param name="envelopeRecordContentId">Идентификатор EnvelopeRecordContentId</param>
        /// <param name="sessionId">Идентификатор сессии</param>
        /// <returns>Контент из БД</returns>
        public FileStreamData GetEnvelopeRecordContent(int envelopeRecordContentId, Guid sessionId)
        {
            Lantevan.WinNcc.Edm.Journals.EnvelopeRecordContent content = repository.GetEnvelopeRecordContent(envelopeRecordContentId);
            // A new RequestId is made on every call, so two requests for the same content get
            // different ids.
            var result = new FileStreamData { HasContent = false, SessionId = sessionId, RequestId = Guid.NewGuid() };
            
            if (content != null)
            {
                result.Name = content.FileName;
                // The stream wraps the content bytes read from the database and is handed to the
                // caller with the result.
                result.Content = new MemoryStream(content.Content);
                result.HasContent = true;
            }
            
            return result;
        }
    }
}
