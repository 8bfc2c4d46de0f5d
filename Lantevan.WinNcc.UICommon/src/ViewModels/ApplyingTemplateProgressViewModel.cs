/*
 * Supplies the texts for the progress window of an operation that applies templates. The title,
 * header, initial current-item text and completion messages come from resources, and the header
 * noun is the template word declined for the total count. Tracking, logging and dialog handling
 * are inherited from OperationProgressViewModel, whose constructor and progress handlers call
 * these members.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class ApplyingTemplateProgressViewModel : OperationProgressViewModel
    {
        #region Constructors

        public ApplyingTemplateProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        { }

        #endregion


        public override string WindowTitle
        {
            get { return Resources.applicationsOfTemplate; }
        }

        protected override string CurrentItemTemplate
        {
            // The template only substitutes the progress message, so SetProgressChangedProperties
            // shows that message unchanged.
            get { return "{0}"; }
        }


        protected override string InformationHeaderTemplate
        {
            get { return Resources.ApplyTemplateTo; }
        }


        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.templatesApplying; }
        }


        protected override string TemplateOfMessageAboutErrorCount
        {
            get { return Resources.templatesAppliedFor; }
        }


        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.templatesApplied; }
        }


        /// <summary>
        /// Only the header noun is replaced here; the remaining-items line keeps the base node
        /// noun.
        /// </summary>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.templatePlural);
        }
    }
}
