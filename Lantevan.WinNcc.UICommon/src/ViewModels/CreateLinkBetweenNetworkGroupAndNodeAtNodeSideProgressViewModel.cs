/*
 * Supplies the texts of the progress window for adding links between one node and network groups,
 * as an OperationProgressViewModel subclass. The title, the information header, the initial
 * current-item text and the finished-work message all return the same AddLinkBetweenNodeAndGroups
 * resource, while the remaining-links detail and the error-count message have their own. Both
 * count-dependent titles use NetworkGroupPlural3, so the header and the detail word a count the
 * same way.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class CreateLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel : OperationProgressViewModel
    {
        public CreateLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.AddLinkBetweenNodeAndGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // Formatting this lone placeholder with one argument yields the item's text as is.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.AddLinkBetweenNodeAndGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.AddLinkBetweenNodeAndGroups;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainToAddLinks;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.AdditionProcess;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.AddLinkBetweenNodeAndGroups;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // itemsCount is cast to int; in an unchecked context values above int.MaxValue turn
            // negative.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural3);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural3);
        }
    }
}
