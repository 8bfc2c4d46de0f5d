/*
 * Subscribes in its constructor to an event source and handles each batch that source raises. The
 * whole batch is first republished through the base publisher. Then each item in the batch is
 * converted into typed event args and raised on one of five typed events: object change,
 * association, information message, progress or block operation. Items of any other type are
 * skipped. An exception while walking a batch is logged under "Events" and ends processing of the
 * rest of that batch, so it never reaches the source.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Communication.Client;

namespace Lantevan.WinNcc.EventHandling.Client
{
    /// <summary>
    /// Поставщик содержащих данные событий.
    /// </summary>
    public class SpecificEventProvider : EventPublisher, ISpecificEventProvider, IEventSource
    {
        /// <summary>
        /// Инициализирует новый экземпляр <see cref="SpecificEventProvider"/>.
        /// </summary>
        /// <param name="eventSource">Источник событий.</param>
        public SpecificEventProvider(IEventSource eventSource)
        {
            // A null eventSource throws here, because the subscription dereferences it.
            eventSource.EventsOccured += OnEventOccuredHandler;
        }

        /// <summary>
        /// Генерируется при получении данных об ассоциации объекта.
        /// </summary>
        public event EventHandler<AssociationEventArgs> AssociationChanged;

        /// <summary>
        /// Генерируется при операции над объектом в рамках сессии.
        /// </summary>
        public event EventHandler<BlockOperationEventArgs> BlockOperationOccured;

        /// <summary>
        /// Генерируется при получении информационного сообщения. 
        /// </summary>
        public event EventHandler<MessageRecievedEventArgs> MessageRecieved;

        /// <summary>
        /// Генерируется при получении данных об изменении объекта.
        /// </summary>
        public event EventHandler<ObjectChangedEventArgs> ObjectChanged;

        /// <summary>
        /// Генерируется при получении данных об изменении хода выполнения длительной операции.
        /// </summary>
        public event EventHandler<WorkProgressChangedEventArgs> ProgressChanged;

        private void OnAssociationChanged(AssociationEventArgs e)
        {
            // Copying the delegate to a local before the null check keeps a concurrent unsubscribe
            // from nulling it between the check and the call; unlike the message, progress and
            // block variants, a null e is passed on to handlers.
            var handler = AssociationChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnBlockOperationOccured(BlockOperationEventArgs e)
        {
            var handler = BlockOperationOccured;
            if (handler != null && e != null)
            {
                handler(this, e);
            }
        }

        private void OnEventOccuredHandler(object sender, VipNetEventArgs e)
        {
            // The raw batch goes to the base publisher before any typed event, so generic
            // subscribers see it first.
            base.OnEventOccured(e);
            // A null EventsData makes the foreach throw, which RaiseSpecificEvents catches and
            // logs.
            RaiseSpecificEvents(e.SessionId, e.RequestId, e.EventsData);
        }

        private void OnMessageRecieved(MessageRecievedEventArgs e)
        {
            var handler = MessageRecieved;
            if (handler != null && e != null)
            {
                handler(this, e);
            }
        }

        private void OnObjectChanged(ObjectChangedEventArgs e)
        {
            var handler = ObjectChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnProgressChanged(WorkProgressChangedEventArgs e)
        {
            var handler = ProgressChanged;
            if (handler != null && e != null)
            {
                // Doubled braces in the format string are literal, so each value is logged wrapped
                // in braces, e.g. a TotalCount of 5 appears as "TotalCount : {5}".
                Core.WinNccLogger.WriteTrace(string.Format("SpecificEventProvider.OnProgressChanged :: OperationType : {{{0}}} WorkState : {{{1}}} TotalCount : {{{2}}} CurrentIndex : {{{3}}} ErrorsCount : {{{4}}} SessionId : {{{5}}} RequestId : {{{6}}}",
                    e.OperationType, e.WorkState, e.TotalCount, e.CurrentIndex, e.ErrorsCount, e.SessionId, e.RequestId), "Events");
                handler(this, e);
            }
        }

        private void RaiseSpecificEvents(Guid sessionId, Guid requestId, IEnumerable<BaseEventData> eventsData)
        {
            try
            {
                foreach (var baseEventData in eventsData)
                {
                    // The type checks run in a fixed order: object, association, information,
                    // progress, block.
                    var objectEvent = baseEventData as ObjectEventData;                    

                    // If a conversion below returns null, no continue runs and the item falls
                    // through to the remaining type checks.
                    if (objectEvent != null)
                    {
                        var changedObject = objectEvent.ToObjectChangedEventArgs(sessionId, requestId);
                        if (changedObject != null)
                        {
                            OnObjectChanged(changedObject);
                            continue;
                        }
                    }

                    var associationEvent = baseEventData as AssociationEventData;
                    if (associationEvent != null)
                    {
                        var associationEventArgs = associationEvent.ToAssociationEventArgs(sessionId, requestId);
                        if (associationEventArgs != null)
                        {
                            OnAssociationChanged(associationEventArgs);
                            continue;
                        }
                    }

                    var information = baseEventData as InformationData;
                    if (information != null)
                    {
                        // A null result is not checked here; OnMessageRecieved drops it.
                        var messageRecieved = information.ToInformationEventArgs(sessionId, requestId);
                        OnMessageRecieved(messageRecieved);
                        continue;
                    }

                    var progressChanged = baseEventData as ProgressChangedEventData;
                    if (progressChanged != null)
                    {
                        // As with messages, a null result is filtered inside OnProgressChanged,
                        // which also traces it before raising.
                        var progressChangedEventArgs = progressChanged.ToInformationEventArgs(sessionId, requestId);
                        OnProgressChanged(progressChangedEventArgs);
                        continue;
                    }

                    // This is the last check, so no continue is needed; a null result is dropped
                    // by OnBlockOperationOccured.
                    var blockOperation = baseEventData as BlockOperationEventData;
                    if (blockOperation != null)
                    {
                        var blockOperationEventArgs = blockOperation.ToInformationEventArgs(sessionId, requestId);
                        OnBlockOperationOccured(blockOperationEventArgs);
                    }
                }            
            }
            catch (Exception ex)
            {
                // A handler or conversion that throws stops the loop; events already raised for
                // earlier items in the batch are not undone.
                Core.WinNccLogger.WriteError(ex, "Events");
            }
        }
    }
}
