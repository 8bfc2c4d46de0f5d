/*
 * Carries one text message as event data, set once when the object is constructed.
 */
using System;

namespace Lantevan.WinNcc.Workflow.Messaging
{
    public class OperationMessageEventArgs : EventArgs
    {
        public OperationMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
