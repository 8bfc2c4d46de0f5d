/*
 * Provides the progress texts for deleting network groups. Unlike the link views, the current item
 * is formatted through Resources.DeletingNetworkGroup instead of a bare placeholder, and the
 * finished-work message has its own DeletingNetworkGroupsCompleted resource rather than repeating
 * the title. DeletetingNetworkGroups serves as title, header and initial current item,
 * RemainToDelete as progress detail and DeletingNetworkGroupFrom as error-count message.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.ProgressViewModels
{
    public class DeleteNetworkGroupViewModel : OperationProgressViewModel
    {
        public DeleteNetworkGroupViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeletetingNetworkGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A resource string instead of a bare {0}; the item text appears only where that
                // resource places a placeholder.
                return Resources.DeletingNetworkGroup;
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeletetingNetworkGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                // Same resource as the title and header.
                return Resources.DeletetingNetworkGroups;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainToDelete;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.DeletingNetworkGroupFrom;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DeletingNetworkGroupsCompleted;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Both plural overrides use NetworkGroupPlural; the uint count wraps negative above
            // int.MaxValue when unchecked.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural);
        }
    }
}
