/*
 * Provides the progress-window texts for adding links between a group and nodes. Four overrides
 * share the AddLinkBetweenGroupAndNodes resource: window title, information header, initial
 * current item and finished-work message. The detail uses RemainToAddLinks and the error count
 * AdditionProcess, the same keys as the node-side link creation view. The constructor only
 * forwards the progress arguments to OperationProgressViewModel.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class CreateLinksBetweenGroupsAndNodesProgressViewModel : OperationProgressViewModel
    {
        public CreateLinksBetweenGroupsAndNodesProgressViewModel(
            WorkProgressChangedEventArgs args) : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.AddLinkBetweenGroupAndNodes;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A single {0}, so the formatted current item is just the item's own text.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.AddLinkBetweenGroupAndNodes;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.AddLinkBetweenGroupAndNodes;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainToAddLinks;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.AdditionProcess;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.AddLinkBetweenGroupAndNodes;
            }
        }

        /// <summary>
        /// Header and detail both pass NodePlural3, so a count gets identical wording in both; the
        /// uint to int cast wraps above int.MaxValue when unchecked.
        /// </summary>
        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural3);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NodePlural3);
        }
    }
}
