/*
 * Handles two operator actions on incoming network imports stored in the server database: clearing
 * the record of the last processed import for a network, and rejecting a pending import. Both work
 * through the shared repository and commit their changes with one parameterless Save call at the
 * end. Rejection also marks the envelope as rejected in the envelope journal and writes an audit
 * record of success or fault. Disposing the processor disposes the repository and the audit
 * logger.
 */
using System;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Journals.AuditLogging;

using System.Data;
using System.Linq;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
	/// <summary>
	/// Класс обработчик входящих загрузок сетей
	/// </summary>
	public class IncomingImportProcessor : IDisposable
	{
		private readonly IEntityRepository repository;

		private readonly IEnvelopeLogger envelopeLogger;

		private readonly IAuditEventsLogger auditEventsLogger;

        /// <summary>
        /// Создает <see cref="IncomingImportProcessor"/>
        /// </summary>
		/// <param name="repository">Объект репозитория БД сервера</param>
		/// <param name="envelopeLogger">Журнал конвертов</param>
		/// <param name="auditEventsLogger">Журнал учета событий</param>
		public IncomingImportProcessor(
			IEntityRepository repository,
			IEnvelopeLogger envelopeLogger,
			IAuditEventsLogger auditEventsLogger)
		{
			// All three dependencies are required, so a null one fails construction at once rather
			// than later inside an operation.
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}

			if (envelopeLogger == null)
			{
				throw new ArgumentNullException("envelopeLogger");
			}

			if (auditEventsLogger == null)
			{
				throw new ArgumentNullException("auditEventsLogger");
			}

			this.repository = repository;
			this.envelopeLogger = envelopeLogger;
			this.auditEventsLogger = auditEventsLogger;
		}

		/// <summary>
		/// Сброс последней принятой диспетчерской сетёвой загрузки
		/// </summary>
		/// <param name="trustedNetworkNumber">Номер сети доверительной диспетчерской группы</param>
		public void ClearLastProcessedImport(int trustedNetworkNumber)
		{
			Network network = repository.GetNetworkByNumber(trustedNetworkNumber);

			// An unknown network number, or a network with no import state, is not an error; there
			// is simply nothing to clear.
			if (network == null || network.Import == null)
			{
				return;
			}

			// Loads every import content of this network so its stored serialized operations can
			// be reset; contents that are already empty are skipped.
			var queryObject = new QueryObject(DomainModel.Import, false, false);
			queryObject.Filters["NetworkNumber"] = trustedNetworkNumber;

			var importContents = repository.GetEntityObjectsByQuery(queryObject).Cast<ImportContent>().ToArray();
			foreach (var importContent in importContents.Where(importContent => !importContent.IsOperationsSerializedEmpty))
			{
				importContent.ResetOperationsSerialized();
			}

			{
				// The last processed content is read before its reference is cleared, so it can
				// still be deleted afterwards.
				ImportContent importContent = network.Import.LastProcessedImportContent;

				network.Import.LastProcessedImportContent = null;
				network.Import.LastAcceptedImportCreationDate = null;

				repository.Delete(importContent);
				repository.Save(network.Import);
				repository.Save(network);

				// Commits the deletion and the saved import and network together.
				repository.Save();
			}
		}

		/// <summary>
		/// Отклонение входящей сетевой загрузки
		/// </summary>
		/// <param name="sessionId">Идентификатор сессии сервера</param>
		/// <param name="importId">Идентификатор сетевой загрузки</param>
		public void RejectIncomingImport(Guid sessionId, int importId)
		{
			Import import = repository.GetById<Import>(importId);

			// A missing import returns quietly and writes no audit record.
			if (import == null)
			{
				return;
			}

			try
			{
				var node = repository.GetNodeWithNccTask(import.Network.Number);
				var importContent = repository.GetImportContent(import.Network.Number);

				// The envelope status changes to Rejected only when the content has an envelope
				// name.
				if (!string.IsNullOrEmpty(importContent.EnvelopeName))
				{
					envelopeLogger.UpdateEnvelopeStatus(
						importContent.EnvelopeName, EnvelopeEventStatus.Rejected, node);
				}

				import.SetImportStatus(ImportStatus.Rejected, repository);

				repository.Save();

				// Success is audited only after the save has completed.
				this.auditEventsLogger.CreateRecord(
					sessionId,
					import.Network.Name,
					import.Network.GetIdentifierForAuditLog(),
					DomainModel.Export,
					AuditEventType.ImportDeclining,
					AuditEventState.Success);
			}
			catch
			{
				// Any failure from the lookups through the save is audited as a fault, then the
				// same exception is rethrown.
				this.auditEventsLogger.CreateRecord(
					sessionId,
					import.Network.Name,
					import.Network.GetIdentifierForAuditLog(),
					DomainModel.Export,
					AuditEventType.ImportDeclining,
					AuditEventState.Fault);

				throw;
			}
		}

		/// <summary>
		/// Освобождает управляемые и неуправляемые ресурсы, используемые объектом.
		/// </summary>
		public void Dispose()
		{
			// Releases the repository and audit logger received in the constructor; the caller
			// must not use them after this.
			if (this.repository != null)
			{
				this.repository.Dispose();
			}

			if (this.auditEventsLogger != null)
			{
				this.auditEventsLogger.Dispose();
			}
		}
	}
}
