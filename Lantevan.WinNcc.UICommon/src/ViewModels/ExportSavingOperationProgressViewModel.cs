/*
 * Supplies the texts of the progress window shown while an export is saved to a file, and shows
 * its report button. The base operation progress view model is built from the progress event
 * arguments and reads the templates overridden here. Only the header's word form is overridden,
 * using the base helper for "file".
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ExportSavingOperationProgressViewModel : OperationProgressViewModel
    {
        public ExportSavingOperationProgressViewModel(WorkProgressChangedEventArgs args) : base(args)
        {
            // Set after the base constructor has run, so the report button is visible from the
            // start.
            IsReportButtonVisible = true;
        }

        public override string WindowTitle
        {
            get { return Resources.SavingExportToFile; }
        }

        protected override string CurrentItemTemplate
        {
            // The current item's text is shown as it is, with no wording around it.
            get { return "{0}"; }
        }

        protected override string InformationHeaderTemplate
        {
            get { return Resources.ExportSaving; }
        }

        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.ExportSavingInProgress; }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            // The error count message for this operation uses the ExportWasNotCreated text.
            get { return Resources.ExportWasNotCreated; }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.ExportSaved; }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The header counts files, and the base helper supplies the word form that fits the
            // count.
            return GetCorrectDeclensionOfWordFileForOperationHeader(itemsCount);
        }
    }
}
