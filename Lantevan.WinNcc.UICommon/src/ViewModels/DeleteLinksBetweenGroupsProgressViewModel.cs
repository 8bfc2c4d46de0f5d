/*
 * Supplies the texts for the progress window that deletes links between groups.
 * DeleteLinkBetweenGroups is returned for title, header, initial current item and finished-work
 * message, and DeletionProgress for the error-count message; ProgressDetailTemplate is left to
 * OperationProgressViewModel. The two plural overrides both use NetworkGroupPlural2, matching the
 * group-link creation view.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteLinksBetweenGroupsProgressViewModel : OperationProgressViewModel
    {
        public DeleteLinksBetweenGroupsProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeleteLinkBetweenGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // Formatting this lone placeholder with the current item returns the item's text
                // unchanged.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeleteLinkBetweenGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeleteLinkBetweenGroups;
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
                return Resources.DeleteLinkBetweenGroups;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The uint count is cast to int, so values above int.MaxValue wrap to negative in an
            // unchecked context before GetPlural sees them.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural2);
        }
    }
}
