/*
 * Holds the progress-window texts for removing links between a group and nodes.
 * DeleteLinkBetweenGroupAndNodes serves as title, header, initial current item and finished-work
 * message, RemainToRemoveLinks as progress detail and DeletionProgress as the error-count text.
 * Node counts are worded through NodePlural3 in both the header and the detail, and the
 * constructor only forwards the progress arguments.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeleteLinksBetweenGroupsAndNodesProgressViewModel : OperationProgressViewModel
    {
        public DeleteLinksBetweenGroupsAndNodesProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeleteLinkBetweenGroupAndNodes;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // Only a {0} placeholder: the current item is shown with its own text and nothing
                // around it.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeleteLinkBetweenGroupAndNodes;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeleteLinkBetweenGroupAndNodes;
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
                return Resources.DeleteLinkBetweenGroupAndNodes;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The count is cast to int before GetPlural; in an unchecked context 2147483648u
            // becomes int.MinValue.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural3);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Identical to the header lookup.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural3);
        }
    }
}
