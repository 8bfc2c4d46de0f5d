/*
 * Supplies the texts of the progress window shown while an export is created for a trusted
 * network, and shows its report button. The base operation progress view model is built from the
 * progress event arguments and reads the templates overridden here. Network counts get their word
 * form from base class helpers.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ExportCreationOperationProgressViewModel : OperationProgressViewModel
    {
        public ExportCreationOperationProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
            // Set after the base constructor has run, so the window opens with the report button
            // visible.
            IsReportButtonVisible = true;
        }

        public override string WindowTitle
        {
            get { return Resources.ExportCreationForTrustedNetwork; }
        }

        protected override string CurrentItemTemplate
        {
            // A bare "{0}" template shows the current item's text as it is, with no wording around
            // it.
            get { return "{0}"; }
        }

        protected override string InformationHeaderTemplate
        {
            get { return Resources.ExportCreationFor; }
        }

        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.ExportCreationInProgress; }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get { return Resources.ExportCreatedFor; }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.ExportCreated; }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The word for "network" comes from the base helper, so this window and other network
            // operations use the same word forms.
            return GetCorrectDeclensionOfWordNetworkForOperationHeader(itemsCount);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordNetworkForOperationDetail(itemsCount);
        }
    }
}
