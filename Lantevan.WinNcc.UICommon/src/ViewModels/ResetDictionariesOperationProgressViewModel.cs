/*
 * Reuses the dictionary-creation progress view for changing the state of dictionaries and keys,
 * replacing its title, header, initial current item and error-count message while inheriting the
 * current-item template, finished-work message and plural title. It hides the cancel button and
 * enables the report button only once work is completed.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    internal class ResetDictionariesOperationProgressViewModel : DictionariesCreationOperationProgressViewModel
    {
        public ResetDictionariesOperationProgressViewModel(
            WorkProgressChangedEventArgs args) : base(args)
        {
            // Runs after the base constructor set it to true, so the final value is false.
            IsCancelButtonVisible = false;
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.ChangeStateDictionaryAndKeys;
            }
        }

        public override bool IsReportButtonEnabled
        {
            get
            {
                return WorkState == WorkState.WorkCompleted;
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.ChangeStateDictionaryAndKeysFor;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.ProcessChangeStateDictionaryAndKeys;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.StateDictionaryAndKeysChangedFor;
            }
        }
    }
}
