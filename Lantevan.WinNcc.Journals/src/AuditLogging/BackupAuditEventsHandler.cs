/*
 * Maps backup and restore block operations to one audit record about the own network.
 * TryGetAuditEventType chooses the event type, and unknown operations produce null instead of a
 * record. GetAuditEventState then sets the state.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	internal class BackupAuditEventsHandler
	{
		public AuditActionData GetActionRecord(BlockOperationType blockOperationType)
		{
			AuditEventType auditEventType;
			// Returning null here tells callers that this operation is not audited.
			if (!this.TryGetAuditEventType(blockOperationType, out auditEventType))
			{
				return null;
			}
			AuditEventState auditEventState = GetAuditEventState(blockOperationType);
			var auditActionData = new AuditActionData(null, AuditEventsLoggerConsts.OwnNetworkDescription, null, auditEventType, new DomainModel?(DomainModel.Network), auditEventState);
			return auditActionData;
		}

		private AuditEventState GetAuditEventState(BlockOperationType blockOperationType)
		{
			// Only RestoringCompleted counts as Success; ImportTransactionFile shares RectoreEnd
			// with it but is reported with state Start, and BackupingCompleted is also Start.
			if (blockOperationType != BlockOperationType.RestoringCompleted)
			{
				return AuditEventState.Start;
			}
			return AuditEventState.Success;
		}

        private bool TryGetAuditEventType(BlockOperationType blockOperationType, out AuditEventType auditEventType)
        {
            switch (blockOperationType)
            {
                case BlockOperationType.RestoringStarted:
                    auditEventType = AuditEventType.RectoreBegin;
                    return true;
                case BlockOperationType.ImportTransactionFile:
                case BlockOperationType.RestoringCompleted:
                    auditEventType = AuditEventType.RectoreEnd;
                    return true;
                case BlockOperationType.BackupingStarted:
                    auditEventType = AuditEventType.BackupBegin;
                    return true;
                case BlockOperationType.BackupingCompleted:
                    auditEventType = AuditEventType.BackupEnd;
                    return true;
                default:
                    auditEventType = AuditEventType.None;
                    return false;
            }
        }
	}
}
