/*
 * Dialog that confirms dictionaries and keys will be sent to the selected nodes, with an option to
 * delay the update to a chosen time.
 */
using System;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    public class SendDictionaryAndKeyUpdatesMessageBoxViewModel : MessageBoxViewModel
    {
        private bool delayUpdate;
        private DateTime updateTime;

        public SendDictionaryAndKeyUpdatesMessageBoxViewModel()
        {
            YesButtonText = Resources.SendDictionaryAndkeys;
            // Yes stays disabled while HasError is true.
            YesCommand.CanExecuteDelegate = o => !HasError;
            NoButtonText = Resources.cancel;
            ShowAdditionalInfo = true;
            IsCancelButtonVisible = false;

            ViewModelTemplate = "SendDictionaryAndKeyUpdatesTemplate";
            Message = Resources.DictionariesAndKeysWillBeSentToSelectedNodes;
            Caption = Resources.SendDictionaryAndKey;
            ShowAdditionalInfoInExpander = false;

            // Defaults to one day after the dialog is created, in local time: created at 10:00, it
            // proposes 10:00 the next day. The value is set through the property, so the
            // notification fires.
            UpdateTime = DateTime.Now + TimeSpan.FromDays(1);
        }

        public bool DelayUpdate
        {
            get { return delayUpdate; }

            set
            {
                delayUpdate = value;
                Notify("DelayUpdate");
            }
        }

        public DateTime UpdateTime
        {
            get { return updateTime; }
            set
            {
                updateTime = value;
                Notify("UpdateTime");
            }
        }
    }
}
