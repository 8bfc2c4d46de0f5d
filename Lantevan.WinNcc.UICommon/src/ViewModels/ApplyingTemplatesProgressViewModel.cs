/*
 * Describes the progress window shown while templates are applied to network nodes: each override
 * returns a fixed resource string or a count-based plural, and the constructor only forwards the
 * progress arguments to OperationProgressViewModel. No state is kept here, so every getter returns
 * the same text on each call, apart from the plural lookups, which depend on the count passed in.
 */
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ApplyingTemplatesProgressViewModel : OperationProgressViewModel
    {
        public ApplyingTemplatesProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.templatesApplying;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A lone {0} placeholder, so formatting it with one argument yields that
                // argument's text unchanged.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.ApplyTemplatesToNetworkNodes;
            }
        }

        /// <summary>
        /// Reuses the WindowTitle resource, templatesApplying.
        /// </summary>
        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.templatesApplying;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.TemplatesAppliedForNetworkNodes;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.templatesApplied;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return Core.Localization.LocalizationManager.Current.GetPlural((int)itemsCount, Resources.templatePlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return Core.Localization.LocalizationManager.Current.GetPlural((int)itemsCount, Resources.templatePlural);
        }
    }
}
