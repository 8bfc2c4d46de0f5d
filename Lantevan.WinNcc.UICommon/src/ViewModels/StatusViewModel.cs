/*
 * Carries a status entry: a message and an optional percentage, each notifying bindings when set.
 * RequestId is a plain auto-property and raises no notification when it changes.
 */
#region

using System;

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class StatusViewModel : ViewModel
    {
        string message;
        ushort? percentage;

        public Guid RequestId { get; set; }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                Notify("Message");
            }
        }

        public ushort? Percentage
        {
            get { return percentage; }
            set
            {
                percentage = value;
                Notify("Percentage");
            }
        }
    }
}
