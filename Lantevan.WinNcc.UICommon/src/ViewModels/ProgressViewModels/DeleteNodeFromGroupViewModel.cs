/*
 * Provides the texts for the progress window that removes nodes from groups.
 * DeletingNodesFromGroups supplies the title, header and initial current item,
 * RemainToDeleteFromNetworkGroup the progress detail, DeletedNFromN the error-count message and
 * DeletingNodesFromGroupCompleted the finished-work message. Node counts are worded with
 * NodePlural2 in both the header and the detail.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ProgressViewModels
{
    public class DeleteNodeFromGroupViewModel : OperationProgressViewModel
    {
        public DeleteNodeFromGroupViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeletingNodesFromGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A bare {0}: the current item is shown as its own text.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeletingNodesFromGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeletingNodesFromGroups;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainToDeleteFromNetworkGroup;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                // DeletedNFromN is shared with DeletingGroupFromNodeViewModel.
                return Resources.DeletedNFromN;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DeletingNodesFromGroupCompleted;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // GetPlural receives the count as int; in an unchecked context 4294967295u becomes -1.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Same key as the header override, so both places agree for every count.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural2);
        }
    }
}
