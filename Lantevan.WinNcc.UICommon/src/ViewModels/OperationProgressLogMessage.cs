/*
 * Holds one immutable entry of an operation's progress log: its text, a MessageType and the time
 * it was written, with the time also offered as display text.
 */
using System;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Лог сообщений операции
    /// </summary>
    public class OperationProgressLogMessage
    {
        public OperationProgressLogMessage(string message, MessageType messageType, DateTime messageTime)
        {
            Message = message;
            MessageType = messageType;
            MessageTime = messageTime;
        }

        /// <summary>
        /// Stamps the entry with the local clock at construction.
        /// </summary>
        public OperationProgressLogMessage(string message, MessageType messageType) : this(message, messageType, DateTime.Now)
        {
            
        }

        public string Message { get; private set; }
        public DateTime MessageTime { get; private set; }
        public string MessageTimeText
        {
            // 24-hour time without a date: 2:05:09 PM shows as 14:05:09.
            get { return MessageTime.ToString("HH:mm:ss"); }
        }
        public MessageType MessageType { get; private set; }
    }
}
