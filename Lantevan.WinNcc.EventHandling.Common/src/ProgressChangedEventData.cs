/*
 * Reports the progress of a long-running operation: its type, state, current and total step
 * counts, error count, percentage and a list of typed detail strings. Every public constructor
 * reaches the private one, which rejects the None type and clamps the index, and then adds either
 * a single message detail or a given list of details. Message reads and writes the Message-type
 * detail and falls back to a generated status line. Equality compares the counts, type and state,
 * but not the details or the percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Represents account of the progress of a long-running server operation for the client.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class ProgressChangedEventData : BaseEventData
    {
        /// <summary>
        /// Message uses this when no message detail exists, filling it with OperationType,
        /// WorkState, CurrentIndex and TotalCount.
        /// </summary>
        private const string MessageTemplate = "Operation: {0}. Status: {1}. Completed {2} of {3}.";

        /// <summary>
        /// Sets ErrorsCount to 0 and forwards to the message overload, so the message becomes the
        /// single Message detail.
        /// </summary>
        public ProgressChangedEventData(LongRunningOperationType operationType, string message, WorkState workState, uint currentIndex,
            uint totalCount, byte percentage)
            : this(operationType, message, workState, currentIndex, totalCount, 0, percentage)
        { }

        /// <summary>
        /// ErrorsCount is 0, and the detail list is copied after the private constructor has run; a
        /// null list makes List.AddRange throw ArgumentNullException.
        /// </summary>
        public ProgressChangedEventData(LongRunningOperationType operationType, IEnumerable<Tuple<DetailType,string>> details, WorkState workState, uint currentIndex,
            uint totalCount, byte percentage)
            : this(operationType, workState, currentIndex, totalCount, 0, percentage)
        {
            this.details.AddRange(details);
        }

        public ProgressChangedEventData(LongRunningOperationType operationType, string message, WorkState workState, uint currentIndex, uint totalCount, uint errorsCount,
            byte percentage)
            : this(operationType, workState, currentIndex, totalCount, errorsCount, percentage)
        {
            // The message is stored even if it is null or empty, in which case the Message getter
            // falls back to the template.
            this.details.Add(new Tuple<DetailType, string>(DetailType.Message, message));
        }

        /// <summary>
        /// This field is serialized in place of Details, which has no DataMember. Its initializer
        /// runs before the private constructor's body, so it is not null when the public
        /// constructors add to it.
        /// </summary>
        [DataMember]
        private List<Tuple<DetailType, string>> details = new List<Tuple<DetailType, string>>();

        private ProgressChangedEventData(LongRunningOperationType operationType, WorkState workState, uint currentIndex, uint totalCount, uint errorsCount,
            byte percentage)
        {
            // Clamps the index: currentIndex 12 with totalCount 10 stores 10, so a constructed
            // CurrentIndex never exceeds TotalCount.
            if (currentIndex > totalCount)
            {
                CurrentIndex = totalCount;
            }
            else
            {
                CurrentIndex = currentIndex;
            }
            // LongRunningOperationType.None throws InvalidEnumArgumentException; CurrentIndex was
            // set before this, but the instance is discarded.
            if (operationType == LongRunningOperationType.None)
            {
                throw new InvalidEnumArgumentException("operationType", (int)operationType, typeof(LongRunningOperationType));
            }
            OperationType = operationType;
            WorkState = workState;
            TotalCount = totalCount;
            ErrorsCount = errorsCount;
            // Constructors always supply a byte, so Percentage is never null after construction
            // and ToString takes its percentage branch.
            Percentage = percentage;
        }

        /// <summary>
        /// Номер текущей операции.
        /// </summary>
        [DataMember]
        public uint CurrentIndex { get; private set; }

        /// <summary>
        /// Returns the underlying list itself, not a copy.
        /// </summary>
        public IEnumerable<Tuple<DetailType, string>> Details
        {
            get { return details; }
        }

        /// <summary>
        /// Количество ошибок при выполнении операции в целом.
        /// </summary>
        [DataMember]
        public uint ErrorsCount { get; private set; }

        /// <summary>
        /// Gets the state information and any optional user-provided data.
        /// </summary>
        public override string Message
        {
            get
            {
                // Only the first Message-type detail counts. With a null or "" text and progress 3
                // of 10, the getter returns "Operation: <type>. Status: <state>. Completed 3 of
                // 10.".
                var message = Details.FirstOrDefault(item => item.Item1 == DetailType.Message);
                return message == null || string.IsNullOrEmpty(message.Item2)
                    ? string.Format(MessageTemplate, OperationType, WorkState, CurrentIndex, TotalCount) : message.Item2;
            }
            set
            {
                // Removes only the first existing Message detail and appends the new one, so the
                // message moves to the end of the details.
                var oldMessage = details.FirstOrDefault(item => item.Item1 == DetailType.Message);
                if (oldMessage != null)
                    details.Remove(oldMessage);
                details.Add(new Tuple<DetailType, string>(DetailType.Message, value));
            }
        }

        /// <summary>
        /// Тип операции. <see cref="LongRunningOperationType"/>
        /// </summary>
        [DataMember]
        public LongRunningOperationType OperationType { get; set; }
        
        /// <summary>
        /// Gets the percentage of a job that has been completed.
        /// </summary>
        [DataMember]
        public byte? Percentage { get; private set; }

        /// <summary>
        /// Общее количество операций для выполнение задания.
        /// </summary>
        [DataMember]
        public uint TotalCount { get; private set; }

        /// <summary>
        /// Статус операции. <see cref="WorkState"/>
        /// </summary>
        [DataMember]
        public WorkState WorkState { get; private set; }

        public override string ToString()
        {
            if (Percentage != null)
            {
                // Percentage is argument {0} but printed second; e.g. 40 gives "<type>: Percentage
                // = 40, WorkState = <state>".
                return string.Format("{2}: Percentage = {0}, WorkState = {1}", Percentage.Value, WorkState, OperationType);
            }
            return string.Format("{1}: WorkState = {0}", WorkState, OperationType);
        }
        
        protected override bool IsEqualsTo(object obj)
        {
            // Returning here before the cast means the cast runs only when the base comparison
            // passed.
            if (!base.IsEqualsTo(obj))
                return false;
            var other = (ProgressChangedEventData) obj;
            if (!CurrentIndex.Equals(other.CurrentIndex))
                return false;
            if (!TotalCount.Equals(other.TotalCount))
                return false;
            if (!OperationType.Equals(other.OperationType))
                return false;
            if (!WorkState.Equals(other.WorkState))
                return false;
            if (!ErrorsCount.Equals(other.ErrorsCount))
                return false;
            // Details, message text and Percentage are not compared here, so two updates that
            // differ only in those are treated as equal.
            return true;
        }
    }
}
