/*
 * Configures the progress window for creating dictionaries for nodes. It turns the cancel button
 * on in its constructor and reports IsReportButtonEnabled as true whatever the work state. It
 * overrides only the header's plural title, so the operation-detail wording comes from
 * OperationProgressViewModel. ResetDictionariesOperationProgressViewModel derives from it and
 * reuses its current-item template, finished-work message and plural title.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    internal class DictionariesCreationOperationProgressViewModel : OperationProgressViewModel
    {
        public DictionariesCreationOperationProgressViewModel(
            WorkProgressChangedEventArgs args) : base(args)
        {
            // Set after the base constructor has run; a subclass constructor that runs later can
            // change it again, as the reset view does.
            IsCancelButtonVisible = true;
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.creationOfDictionaries;
            }
        }

        public override bool IsReportButtonEnabled
        {
            get
            {
                // Constant, regardless of WorkState; the reset subclass narrows this to completed
                // work.
                return true;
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
                return Resources.CreatingDictionariesFor;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DictionariesCreationInProgress;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.DictionariesAreCreatedFor;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DictionariesAreCreatedForAllSelectedNodes;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return Core.Localization.LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural);
        }
    }
}
