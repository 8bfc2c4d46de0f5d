/*
 * Holds two shared journal sources, one for envelopes and one for audit actions, each naming a
 * database view and mapping its column names to SQL types. The static constructor builds both
 * sources once, before first use of the class, and then fills their column maps. The properties
 * have private setters, so code outside the class cannot replace either source.
 */
using System.Data;

namespace Lantevan.WinNcc.Journals
{
	public static class JournalSources
	{
		/// <summary>
		/// Задает источник данных для выборки значений конвертов.
		/// </summary>
		public static IJournalSource EnvelopeJournalSource { get; private set; }

		/// <summary>
		/// Задает источник данных для выборки значений журнала аудита.
		/// </summary>
		public static IJournalSource AuditJournalSource { get; private set; }

		/// <summary>
		/// Инициализирует клас <seealso cref="JournalSources"/>.
		/// </summary>
		static JournalSources()
		{
			// Both sources must exist before the Initialize calls below, because those methods add
			// entries to their Columns maps; running them first would dereference null properties.
			EnvelopeJournalSource = new JournalSource("[Journal].vw_EnvelopeJournal");
			AuditJournalSource = new JournalSource("[Journal].vw_ActionJournal");
			InitializeEnvelopeJournalSource();
			InitializeAuditJournalSource();
		}


		private static void InitializeAuditJournalSource()
		{
			AuditJournalSource.Columns.Add("AccountName", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("SourceName", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("ObjectType", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("ParticipantName", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("ParticipantIdentifier", SqlDbType.NVarChar);
			// The audit source exposes the source identifier twice: as an integer here and as text
			// in SourceIdentifierString.
			AuditJournalSource.Columns.Add("SourceIdentifier", SqlDbType.Int);
			AuditJournalSource.Columns.Add("SourceIdentifierString", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("EventType", SqlDbType.Int);
			AuditJournalSource.Columns.Add("EventTime", SqlDbType.DateTime);
			AuditJournalSource.Columns.Add("EventState", SqlDbType.Int);
			AuditJournalSource.Columns.Add("Id", SqlDbType.Int);
			AuditJournalSource.Columns.Add("ParticipantsCount", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("ParticipantDomainModel", SqlDbType.NVarChar);
			AuditJournalSource.Columns.Add("ParticipantIdentifierString", SqlDbType.NVarChar);
		}

		/// <summary>
		/// Runs before the audit initializer, although neither initializer depends on the other.
		/// </summary>
		private static void InitializeEnvelopeJournalSource()
		{
			EnvelopeJournalSource.Columns.Add("EnvelopeType", SqlDbType.Int);
			EnvelopeJournalSource.Columns.Add("EnvelopeName", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("TransportName", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("SourceEnvelopeName", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("RecordDate", SqlDbType.DateTime);
			// Properties is the only column in either source declared as Xml.
			EnvelopeJournalSource.Columns.Add("Properties", SqlDbType.Xml);
			EnvelopeJournalSource.Columns.Add("ProcessDate", SqlDbType.DateTime);
			EnvelopeJournalSource.Columns.Add("EnvelopeEventStatus", SqlDbType.Int);
			EnvelopeJournalSource.Columns.Add("NodeIdentifier", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("NetworkNumber", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("NodeName", SqlDbType.NVarChar);
			EnvelopeJournalSource.Columns.Add("HasEnvelopeContent", SqlDbType.Bit);
			EnvelopeJournalSource.Columns.Add("ContentLength", SqlDbType.Int);
		}
	}
}
