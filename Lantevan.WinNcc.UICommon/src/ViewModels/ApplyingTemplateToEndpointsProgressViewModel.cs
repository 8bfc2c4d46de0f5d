/*
 * Narrows the template-applying progress window to endpoints: it keeps every text of
 * ApplyingTemplateProgressViewModel and swaps only the nouns, so the header, remaining-items and
 * error lines decline an endpoint word.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ApplyingTemplateToEndpointsProgressViewModel : ApplyingTemplateProgressViewModel
    {
        #region Constructors

        public ApplyingTemplateToEndpointsProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        { }

        #endregion    


        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.EndpointPlural2);
        }


        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            // Also feeds the error line, because the base error declension delegates here; the
            // count arriving has already been cut to its last two digits.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.EndpointPlural3); 
        }
    }
}
