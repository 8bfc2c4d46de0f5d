/*
 * Supplies the texts of the progress window shown while links are added for users. The base
 * operation progress view model is built from the progress event arguments and fills its window
 * title, header, current item and result messages from the localized resources returned here. Link
 * counts get their plural word form from the current localization.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class CreateLinksByTemplateOperationProgressViewModel : OperationProgressViewModel
    {
        public CreateLinksByTemplateOperationProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get { return Resources.AddingLinksForUser; }
        }

        protected override string CurrentItemTemplate
        {
            get { return Resources.AddingLinksForUser2; }
        }

        protected override string InformationHeaderTemplate
        {
            get { return Resources.AddingForUser; }
        }

        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.AddingUserLinksInProgress; }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get { return Resources.AddedFrom; }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.AllSelectedUsersLinksAreAdded; }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // The count picks the matching form from the LinkPlural forms through the current
            // localization manager; the detail text uses the separate LinkPlural2 forms.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.LinkPlural2);
        }
    }
}
