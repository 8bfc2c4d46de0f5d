/*
 * Supplies the wording for a progress window shown while dictionaries are sent to nodes. It does
 * this by overriding the title, template and message properties of OperationProgressViewModel with
 * localized resource strings. The progress data arrives in the WorkProgressChangedEventArgs given
 * to the constructor and is passed unchanged to the base class.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class EvelopeShippingOperationProgressViewModel : OperationProgressViewModel
    {
        public EvelopeShippingOperationProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        { }

        public override string WindowTitle
        {
            get { return Resources.SendingDictionaries; }
        }

        protected override string CurrentItemTemplate
        {
            get { return Resources.ToNode; }
        }

        protected override string InformationHeaderTemplate
        {
            get { return Resources.SendingDictionariesTo; }
        }

        protected override string InitialValueOfCurrentItem
        {
            get { return Resources.SendingDictionariesInProgress; }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get { return Resources.DictionariesAreSentTo; }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get { return Resources.DictionariesAreSentToAllSelectedNodes; }
        }

        /// <summary>
        /// Reuses the inherited node-declension helper, so the information header uses the same
        /// word form as the operation details.
        /// </summary>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return GetCorrectDeclensionOfWordNodeForOperationDetail(itemsCount);
        }

        /// <summary>
        /// The count is cast to int for GetPlural, which picks the plural form of the node word
        /// from the NodePlural resource.
        /// </summary>
        protected override string GetCorrectDeclensionOfItemTitleForOperationError(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural);
        }
    }
}
