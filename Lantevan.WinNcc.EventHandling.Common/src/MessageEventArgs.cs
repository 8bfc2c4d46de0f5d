/*
 * Describes one converter outcome: operation type, message type, optional text, and the source and
 * target objects involved, stamped with local time at creation. ToString joins these into one line
 * and leaves out empty text and null objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Lantevan.WinNcc.EventHandling.Common
{
	public class MessageEventArgs : EventArgs
	{
		public MessageEventArgs(ConverterOperationType operationType = ConverterOperationType.General,
			ObjectEventProxy sourceObject = null, IEnumerable<ObjectEventProxy> targetObjects = null,
			ConverterMessageType messageType = ConverterMessageType.Successful, string message = null)
		{
			OperationType = operationType;
			SourceObject = sourceObject;
			TargetObjects = targetObjects;
			MessageType = messageType;
			Message = message;
			// Taken once, here, from DateTime.Now; the private setter keeps it fixed afterwards.
			OperationDoneDateTime = DateTime.Now;
		}

		public string Message { get; set; }

		public ConverterMessageType MessageType { get; set; }

		public DateTime OperationDoneDateTime { get; private set; }

		public ConverterOperationType OperationType { get; set; }

		public ObjectEventProxy SourceObject { get; set; }
		public IEnumerable<ObjectEventProxy> TargetObjects { get; set; }

		public override string ToString()
		{
			var sb = new StringBuilder();
			// The parts are appended with no separator between them, for example "Message:xSource
			// object:<...>".
			sb.AppendFormat("MessageType : {0}. OperationType : {1} ", MessageType, OperationType);
			if (!string.IsNullOrEmpty(Message))
			{
				sb.AppendFormat("Message:{0}", Message);
			}
			if (SourceObject != null)
			{
				sb.AppendFormat("Source object:<{0}>", SourceObject);
			}
			if (TargetObjects != null)
			{
				// Each target adds "Target object:<...>," and only the final comma is trimmed, so
				// two targets give "Target object:<a>,Target object:<b>".
				string targetObjectsString = string.Empty;
				foreach (var targetObject in TargetObjects)
				{
					targetObjectsString += string.Format("Target object:<{0}>,", targetObject);
				}
				sb.Append(targetObjectsString.TrimEnd(','));
			}
			return sb.ToString();
		}
	}
}
