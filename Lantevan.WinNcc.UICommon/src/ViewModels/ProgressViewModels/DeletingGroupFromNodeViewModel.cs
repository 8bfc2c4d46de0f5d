/*
 * Provides the texts for the progress window that removes a node from groups.
 * Resources.DeletingNodeFromGroups supplies title, header and initial current item,
 * RemainingToDeleteFrom the progress detail, DeletedNFromN the error-count message and
 * DeletingNodeFromGroupCompleted the finished-work message. Counts are worded through
 * NetworkGroupPlural4 in both header and detail.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ProgressViewModels
{
    public class DeletingGroupFromNodeViewModel : OperationProgressViewModel
    {
        public DeletingGroupFromNodeViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeletingNodeFromGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // Formatting this lone placeholder with one argument yields the item's text
                // unchanged.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeletingNodeFromGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeletingNodeFromGroups;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainingToDeleteFrom;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                // The same error-count resource as DeleteNodeFromGroupViewModel.
                return Resources.DeletedNFromN;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DeletingNodeFromGroupCompleted;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The uint count is cast to int; values above int.MaxValue arrive negative when
            // unchecked, e.g. 2147483648u as -2147483648.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural4);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Identical lookup to the header.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural4);
        }
    }
}
