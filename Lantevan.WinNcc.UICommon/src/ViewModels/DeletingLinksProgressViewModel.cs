/*
 * Feeds OperationProgressViewModel the texts for a link-deletion progress window: DeletingLinks
 * for title, header, initial current item and finished-work message, RemainToDelete for the
 * progress detail and DeletionProgress for the error count. Unlike the group-link views, the
 * header and the detail use different plural resources, LinkPlural and LinkPlural2, so the same
 * count can be worded differently in each.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class DeletingLinksProgressViewModel : OperationProgressViewModel
    {
        public DeletingLinksProgressViewModel(WorkProgressChangedEventArgs args) : 
            base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.DeletingLinks;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A single {0}, so the formatted current item is exactly the item's text.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.DeletingLinks;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.DeletingLinks;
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
                return Resources.DeletionProgress;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.DeletingLinks;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // itemsCount goes through an int cast; when unchecked, 3000000000u arrives as
            // -1294967296.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Only the resource key differs from the header override.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural2);
        }
    }
}
