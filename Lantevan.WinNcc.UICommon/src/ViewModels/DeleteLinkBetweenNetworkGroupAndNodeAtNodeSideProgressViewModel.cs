/*
 * Mirrors the node-side link creation view for removal: it feeds OperationProgressViewModel the
 * window title, header, initial current-item text and finished-work message from the single
 * DeleteLinksBetweenNodeAndGroups resource. RemainToRemoveLinks supplies the progress detail and
 * DeletionProgress the error-count message. Both count-dependent titles look up
 * NetworkGroupPlural3 through LocalizationManager.Current, and apart from the count the overrides
 * hold no state.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel : OperationProgressViewModel
    {
        public DeleteLinkBetweenNetworkGroupAndNodeAtNodeSideProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeleteLinksBetweenNodeAndGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // With a single placeholder, formatting passes the current item's text through
                // unchanged.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeleteLinksBetweenNodeAndGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeleteLinksBetweenNodeAndGroups;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainToRemoveLinks;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.DeletionProgress;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DeleteLinksBetweenNodeAndGroups;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Casting a uint above int.MaxValue gives a negative int when unchecked, e.g.
            // 4294967295 becomes -1.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural3);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Same key as the header, so both texts agree for any count.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural3);
        }
    }
}
