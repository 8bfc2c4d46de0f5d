/*
 * Sets up the shared operation progress view for import creation. The constructor turns on the
 * report button, and each property override hands the base class a resource string to use as the
 * window title, a header, the current item text or a message template. Both declension hooks
 * return the same inherited helper's result, so the information header and the operation detail
 * word item counts the same way.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ImportCreationOperationProgressViewModel : OperationProgressViewModel
    {
        public ImportCreationOperationProgressViewModel(WorkProgressChangedEventArgs args) : base(args)
        {
            // Runs after the base constructor has taken the progress arguments. The report button
            // is visible from the start.
            IsReportButtonVisible = true;
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.ImportCreation;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                return Resources.ForNode;
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.ImportCreationFor;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.ImportCreationIsProcessing;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.DuringImportCreation;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.ImportIsCreatedForOf;
            }
        }

        /// <summary>
        /// Passes the count through unchanged. The detail hook below makes the same call.
        /// </summary>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordFileForOperationHeader(itemsCount);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordFileForOperationHeader(itemsCount);
        }
    }
}
