/*
 * Holds one audit journal record: the session, the source object's name, identifier and domain
 * model type, the event type and outcome, and a list of participants. All setters are private, so
 * only the participants list can change after construction.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	public class AuditActionData
	{
		public AuditActionData(Guid? sessionId, string sourceName, string sourceIdentifier, AuditEventType eventType, DomainModel? sourceType, AuditEventState eventState = AuditEventState.Success)
		{
			this.EventType = eventType;
			this.SessionId = sessionId;
			this.SourceName = sourceName;
			this.SourceIdentifier = sourceIdentifier;
			this.EventState = eventState;
			this.Participants = new List<ParticipantAuditData>();
			// Stamped in UTC when the record object is built, so every record from one
			// GetActionRecord call gets a slightly different time.
			this.EventTime = DateTime.UtcNow;
			this.SourceType = sourceType;
		}

		public AuditEventState EventState { get; private set; }

		public DateTime EventTime { get; private set; }

		public AuditEventType EventType { get; private set; }

		public IList<ParticipantAuditData> Participants { get; private set; }

		public Guid? SessionId { get; private set; }

		public string SourceIdentifier { get; private set; }

		public string SourceName { get; private set; }

		public DomainModel? SourceType { get; private set; }
	}
}
