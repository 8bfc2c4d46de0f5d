/*
 * Publishes a change of server-wide block state. Each call stores the new block type in a static
 * status shared by every instance and builds a single payload with a status message. It then
 * passes the payload to the publisher under the session and request ids fixed at construction, and
 * writes a debug log line. A null publisher throws at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.EventHandling.Common
{
   public class BlockOperationNotifier : IBlockOperationNotifier
   {
      private readonly IEventPublisher eventPublisher;
      private readonly Guid requestId;
      private readonly Guid sessionId;

		 public BlockOperationNotifier(IEventPublisher eventPublisher, Guid sessionId, Guid requestId)
      {
         if(eventPublisher == null)
         {
            throw new ArgumentNullException("eventPublisher");
         }
         this.eventPublisher = eventPublisher;
         this.sessionId = sessionId;
         this.requestId = requestId;
      }

			/// <summary>
			/// Shared by all notifier instances, so the last call wins. Any completion type is
			/// stored as None, not as itself.
			/// </summary>
			public static BlockOperationType ServerStatus { get; set; }

      public void NotifyAboutBlockOperation(BlockOperationType operationType, DateTime? updateDateTime = null)
      {
			ServerStatus = operationType;
	      var blockInfo = new BlockOperationEventData
		      {
			      BlockOperationType = operationType,
		      };
	      if(updateDateTime.HasValue)
	      {
		      blockInfo.UpdateDateTime = updateDateTime.Value;
	      }
	      // Completion types lift the block, so the stored status is cleared. For example,
	      // BackupingCompleted leaves ServerStatus at None and sends the free-access message.
	      if (operationType == BlockOperationType.Completed
		      || operationType == BlockOperationType.KcaModifyCompleted
		      || operationType == BlockOperationType.BackupingCompleted
		      || operationType == BlockOperationType.RestoringCompleted)
	      {
		      ServerStatus = BlockOperationType.None;
				blockInfo.Message = "Service is in free access";
	      }
	      // Start types keep their own value in ServerStatus and only get the busy message. A type
	      // in neither group is sent with whatever Message the new payload already has.
	      if (operationType == BlockOperationType.Started
		      || operationType == BlockOperationType.KcaModifyData
		      || operationType==BlockOperationType.BackupingStarted
		      || operationType==BlockOperationType.RestoringStarted)
	      {
			blockInfo.Message = "Service is busy by block operation";
	      }
	      SentNotification(new List<BlockOperationEventData>{blockInfo});

				WinNccLogger.WriteDebug(string.Format("Изменена серверная блокировка на тип {0}", operationType), "Infrastructure");
      }

      /// <summary>
      /// Skips null or empty input, so RaiseEvents is reached only with at least one payload.
      /// </summary>
      private void SentNotification(IEnumerable<BaseEventData> eventsData)
      {
         if(eventsData != null && eventsData.Any())
         {
            eventPublisher.RaiseEvents(sessionId, requestId, eventsData);
         }
      }
   }
}
