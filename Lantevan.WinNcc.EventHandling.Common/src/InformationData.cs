/*
 * Event data that carries a free-text message and its MessageType. The message must not be empty,
 * and equality also compares MessageType.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Представляет данные информации.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class InformationData : BaseEventData
    {
        private const string MessageParameterName = "message";

        /// <summary>
        /// The backing field is the serialized member, so deserialization skips the non-empty check
        /// in the setter.
        /// </summary>
        [DataMember]
        private string message;

        public override string Message
        {
            get { return message; }
            set
            {
                // Null or "" throws ArgumentException with the parameter name "message", and the
                // previous value is kept.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentException(Resources.ErrorMessageCannotBeEmpty, MessageParameterName);
                }
                message = value;
            }
        }

        [DataMember]
        public MessageType MessageType { get; set; }

        protected override bool IsEqualsTo(object obj)
        {
            // Because && short-circuits, the cast runs only after base.IsEqualsTo has returned
            // true.
            return base.IsEqualsTo(obj) && ((InformationData) obj).MessageType == MessageType;
        }
    }
}
