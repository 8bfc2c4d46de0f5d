/*
 * Supplies workstation wording for the inherited template-application progress view: both
 * overrides hand the count, cast to int, together with a client plural resource to
 * LocalizationManager.Current and return its text.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ApplyingTemplateToWorkstationsProgressViewModel : ApplyingTemplateProgressViewModel
    {
        public ApplyingTemplateToWorkstationsProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.ClientPlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Uses ClientPlural4, not the header's ClientPlural2.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.ClientPlural4);
        }
    }
}
