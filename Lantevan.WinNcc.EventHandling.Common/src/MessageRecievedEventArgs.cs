/*
 * Event arguments for a received message. The text, session id, request id and send time go to the
 * base class, and only MessageType is kept here.
 */
using System;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Представляет сведения о полученом сообщении.
    /// </summary> 
    public class MessageRecievedEventArgs : BaseRequestEventArgs
    {
        public MessageRecievedEventArgs(string message, MessageType messageType, Guid sessionId, Guid requestId, DateTime messageSentDateTime)
            : base(sessionId, requestId, message, messageSentDateTime)
        {
            MessageType = messageType;
        }
        
        /// <summary>
        /// Тип сообщения.
        /// </summary>
        public MessageType MessageType { get; private set; }

        public override string ToString()
        {
            // Appends ",Message=<text>" to the base string; MessageType is not included in the
            // output.
            return base.ToString() + "," +
                string.Format("Message={0}", Message);
        }        
    }
}
