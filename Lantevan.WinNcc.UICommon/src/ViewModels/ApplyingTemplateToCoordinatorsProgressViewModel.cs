/*
 * Gives the template-application progress view from ApplyingTemplateProgressViewModel its
 * coordinator wording; everything else is inherited, and each override only picks a plural-form
 * resource for the count.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ApplyingTemplateToCoordinatorsProgressViewModel : ApplyingTemplateProgressViewModel
    {
        public ApplyingTemplateToCoordinatorsProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // In an unchecked context, counts above int.MaxValue wrap to negative here, e.g.
            // 3000000000 becomes -1294967296.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.CoordinatorPlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.CoordinatorPlural3);
        }
    }
}
