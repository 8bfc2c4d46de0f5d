/*
 * Tracks the progress of a long-running operation and publishes it as batches of event data
 * through the event publisher, tagged with the session and request ids.
 * NotifyAboutOperationStarted comes first: it sets the total count, sets the logical step to -1
 * and allocates one error counter per step, which the error and progress calls then rely on. When
 * a visual total step count is given, progress and final reports use the caller-incremented
 * VisualStepCount and that total instead of the logical step and count. Completion and abort calls
 * also flush cached events, either removing them from the cache or only reading them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{
   
    public class OperationProgressNotifier : IOperationProgressNotifier
    {
        private readonly IEventPublisher eventPublisher;
        private readonly IEventsCache eventsCache;
        private readonly LongRunningOperationType operationType;
        private readonly Guid requestId;
        private readonly Guid sessionId;
        /// <summary>
        /// Error counters, one per step. They are indexed by VisualStepCount when the visual total
        /// is set, otherwise by the logical step.
        /// </summary>
        private int[] errors;
        /// <summary>
        /// Set to -1 by NotifyAboutOperationStarted, meaning no step has been reported yet, and
        /// moved forward by the progress calls.
        /// </summary>
        private int logicalStep;
        private uint totalCount;
        /// <summary>
        /// Zero means visual mode is off and the logical step and totalCount drive the reports.
        /// </summary>
        private int visualTotalStepNumber;

        public OperationProgressNotifier(IEventPublisher eventPublisher, IEventsCache eventsCache, Guid sessionId, 
            Guid requestId, LongRunningOperationType operationType)
        {
            if (eventPublisher == null)
            {
                throw new ArgumentNullException("eventPublisher");
            }
            if (eventsCache == null)
            {
                throw new ArgumentNullException("eventsCache");
            }

            this.eventPublisher = eventPublisher;
            this.eventsCache = eventsCache;
            this.sessionId = sessionId;
            this.requestId = requestId;
            this.operationType = operationType;
            visualTotalStepNumber = 0;
            VisualStepCount = 0;
        }    

        public string CurrentMessage { get; set; } 

        /// <summary>
        /// Для внешних потребителей. Сигнализирует что операция получила ошибку.
        /// </summary>
        public Action OnGetError { get; set; } 

        public int VisualStepCount { get; private set; }

        public bool HasErrors()
        {
            // Counts steps that have at least one error, not the total number of errors.
            return errors.Count(err => err > 0) > 0;
        }

        public void IncrementVisualStepCount()
        {
            VisualStepCount++;
        }

        public void NotifyAboutError(Exception exception)
        {
            NotifyAboutError(exception.Message);
        }

        public void NotifyAboutError(string message)
        {
            // An error reported before any progress is charged to step 0 rather than -1.
            if(logicalStep == -1)
                logicalStep++;

            var informationData = new InformationData
            {
                MessageType = MessageType.Error,
                Message = message
            };

            // With a visual total of 5 and VisualStepCount 2, errors[2] is incremented. An index
            // outside the array is not counted at all.
            if (visualTotalStepNumber != 0)
            {
                if(VisualStepCount >=0 && VisualStepCount < errors.Length)
                    errors[VisualStepCount]++;
            }
            else
            {
                if (logicalStep >= 0 && logicalStep < errors.Length)
                    errors[logicalStep]++;
            }

            // The callback runs before the error event is published.
            if (OnGetError != null)
            {
                OnGetError();
            }

            SentNotification(informationData);
        }

        public void NotifyAboutEvents(IEnumerable<BaseEventData> eventsData)
        {
            SentNotification(eventsData);
        }

        public void NotifyAboutNextOperationProgress(string completedStepDescription, string nextStepDescription)
        {
            // Right after start, logicalStep goes from -1 to 0, so the first report carries index
            // 0.
            logicalStep++;
            // A non-null CurrentMessage replaces the completed-step description.
            NotifyAboutOperationProgress(CurrentMessage ?? completedStepDescription, nextStepDescription, (uint)logicalStep);
        }

        public void NotifyAboutNextOperationProgress(string completedStepDescription, int completedSteps)
        {
            // Moves forward several steps at once, and the report carries no next-step text.
            logicalStep += completedSteps;
            NotifyAboutOperationProgress(CurrentMessage ?? completedStepDescription, null, (uint)logicalStep);
        }

        public void NotifyAboutNextOperationProgress()
        {
            // Both descriptions are null, so the completed text comes only from CurrentMessage.
            NotifyAboutNextOperationProgress(null, null);
        }

        public void NotifyAboutOperationAborted(bool clearEventCache = true)
        {
            IEnumerable<BaseEventData> eventsData;

            // True pops the cached events off the cache. False reads the filtered view and leaves
            // the cache as it is.
            if (clearEventCache)
            {
                eventsData = eventsCache.PopEventsData();
            }
            else
            {
                eventsData = eventsCache.FilteredEventsData;
            }

            ProgressChangedEventData data;
            if (visualTotalStepNumber != 0)
            {
                data = new ProgressChangedEventData(operationType, null, WorkState.WorkAborted, (uint) VisualStepCount,
                    (uint) visualTotalStepNumber, (uint) (errors?.Count(err => err > 0) ?? 0), 100);
            }
            else
            {


                // The step is clamped to 0 because logicalStep is still -1 if no progress was
                // reported. The failed count is the number of steps with errors, and the
                // percentage is fixed at 100.
                data = new ProgressChangedEventData(operationType, null, WorkState.WorkAborted, (uint)Math.Max(logicalStep, 0),
                    totalCount, (uint)(errors?.Count(err => err > 0) ?? 0), 100);
            }
            // The progress event and the cached events go out as two separate batches, progress
            // first.
            SentNotification(data);

            SentNotification(eventsData);
        }

        public void NotifyAboutOperationCompleted(bool clearEventCache = true)
        {
            IEnumerable<BaseEventData> eventsData;

            if (clearEventCache)
            {
                eventsData = eventsCache.PopEventsData();
            }
            else
            {
                eventsData = eventsCache.FilteredEventsData;
            }

            ProgressChangedEventData data;
            if (visualTotalStepNumber != 0)
            {
                data = new ProgressChangedEventData(operationType, null, WorkState.WorkCompleted, (uint) VisualStepCount,
                    (uint) visualTotalStepNumber, (uint) (errors != null ? errors.Count(err => err > 0) : 0), 100);
            }
            else
            {
                // In logical mode, completion reports totalCount as both the current and the total
                // value, whatever step was reached.
                data = new ProgressChangedEventData(operationType, null, WorkState.WorkCompleted, totalCount,
                    totalCount, (uint) (errors != null ? errors.Count(err => err > 0) : 0), 100);
            }
            SentNotification(data);
            
            SentNotification(eventsData);
        }

        /// <summary>
        /// The totalCount parameter shadows the field, which is not updated. The caller's counts
        /// replace the tracked step and error counts.
        /// </summary>
        public void NotifyAboutOperationCompletedWithError(uint totalCount, uint errorCount, bool clearEventCache = true)
        {
            IEnumerable<BaseEventData> eventsData;

            if (clearEventCache)
            {
                eventsData = eventsCache.PopEventsData();
            }
            else
            {
                eventsData = eventsCache.FilteredEventsData;
            }

            var data = new ProgressChangedEventData(operationType, null, WorkState.WorkCompleted, totalCount,
                totalCount, errorCount, 100);
            SentNotification(data);

            SentNotification(eventsData);
        }

        public void NotifyAboutOperationProgress(string message, uint indexOfNode, byte percentage = 0)
        {
            if (percentage > 100)
            {
                throw new ArgumentOutOfRangeException("percentage", Resources.PercentageOutOfRangeMessage);
            }

            // A percentage of 0 means it is derived from the index. Index 3 of a total of 8 gives
            // 300/8, which truncates to 37.
            if (percentage == 0)
            {
                percentage = (byte) (100*indexOfNode/totalCount);
            }

            var data = new ProgressChangedEventData(operationType, message, WorkState.ProgressChanged, indexOfNode,
                totalCount, percentage);
            SentNotification(data);

            // The step advances after publishing, so progress reported through this overload moves
            // the logical step on by one each call.
            logicalStep++;
        }

        public void NotifyAboutOperationProgress(string completedStepDescription, string nextStepDescription,
            uint currentIndex)
        {
            var progressDescriptions = new[]
                                       {
                                           new Tuple<DetailType, string>(DetailType.CompletedStep,
                                               completedStepDescription),
                                           new Tuple<DetailType, string>(DetailType.NextStep, nextStepDescription),
                                       };
            // Overwrites the logical step with the given index, so later errors are charged to
            // that step.
            logicalStep = (int)currentIndex;

            ProgressChangedEventData data;
            if (visualTotalStepNumber != 0)
            {
                // In visual mode the percentage still comes from the logical index over
                // totalCount. Index 2 of 4 gives 50, while the current and total values are the
                // visual ones.
                data = new ProgressChangedEventData(operationType, progressDescriptions, WorkState.ProgressChanged,
                    (uint) VisualStepCount, (uint)visualTotalStepNumber, (byte)(100 * currentIndex / totalCount));
            }
            else
            {
                data = new ProgressChangedEventData(operationType, progressDescriptions, WorkState.ProgressChanged,
                    currentIndex, totalCount, (byte) (100*currentIndex/totalCount));
            }
            SentNotification(data);
        }

        public void NotifyAboutOperationStarted(int count, int? visualTotalStepCount = null)
        {
            // Both values are converted to uint and passed to the uint overload.
            NotifyAboutOperationStarted((uint)count, (uint?)visualTotalStepCount);
        }

        public void NotifyAboutOperationStarted(uint count, uint? visualTotalStepCount = null)
        {
            // A null visual count turns visual mode off.
            visualTotalStepNumber = (int)(visualTotalStepCount ?? 0);
            logicalStep = -1;
            totalCount = count;
            // A fresh array is made on every start, so error counts from an earlier run are
            // dropped.
            errors = new int[count];

            // The start event's total is the visual count when one is given, otherwise count.
            var data = new ProgressChangedEventData(operationType, string.Empty, WorkState.WorkStarted, 0,
                visualTotalStepCount ?? totalCount, 0);
            SentNotification(data);
        }

        public void SendInformation(string message)
        {
            var informationData = new InformationData
                                  {
                                      Message = message,
                                      MessageType = MessageType.Information
                                  };

            SentNotification(informationData);
        }

        private void SentNotification(BaseEventData eventData)
        {
            // Wraps a single event into a one-element batch for the publisher.
            var data = new[]
            {
                eventData
            };
            SentNotification(data);
        }

        private void SentNotification(IEnumerable<BaseEventData> eventsData)
        {
            // Null or empty batches are not published, so flushing an empty cache sends nothing.
            if (eventsData != null && eventsData.Any())
            {
                eventPublisher.RaiseEvents(sessionId, requestId, eventsData);
            }
        }
    }
}
