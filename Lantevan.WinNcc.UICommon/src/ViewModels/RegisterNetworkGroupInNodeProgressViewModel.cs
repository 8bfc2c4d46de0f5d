/*
 * Supplies the texts for the progress window that registers a node in network groups.
 * RegisterNodeInGroups is the title and header, but the initial current item uses the separate
 * RegisterNodeInGroup resource. RemainsToAddIn gives the progress detail,
 * RegisterNodesInGroupProgress the error-count message and AddingNodeToGroupsCompleted the
 * finished-work message; both plural titles use NetworkGroupPlural2.
 */
using Lantevan.WinNcc.Core.Localization;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public class RegisterNetworkGroupInNodeProgressViewModel : OperationProgressViewModel
    {
        public RegisterNetworkGroupInNodeProgressViewModel(WorkProgressChangedEventArgs args)
            : base(args)
        {
        }

        public override string WindowTitle
        {
            get
            {
                return Resources.RegisterNodeInGroups;
            }
        }

        protected override string CurrentItemTemplate
        {
            get
            {
                // A bare {0}, so formatting yields the current item's text unchanged.
                return "{0}";
            }
        }

        protected override string InformationHeaderTemplate
        {
            get
            {
                return Resources.RegisterNodeInGroups;
            }
        }

        protected override string InitialValueOfCurrentItem
        {
            get
            {
                return Resources.RegisterNodeInGroup;
            }
        }

        protected override string ProgressDetailTemplate
        {
            get
            {
                return Resources.RemainsToAddIn;
            }
        }

        protected override string TemplateOfMessageAboutErrorCount
        {
            get
            {
                return Resources.RegisterNodesInGroupProgress;
            }
        }

        protected override string TemplateOfMessageAboutFinishedWork
        {
            get
            {
                return Resources.AddingNodeToGroupsCompleted;
            }
        }

        protected override string GetCorrectDeclensionItemTitleForInformationHeader(uint itemsCount)
        {
            // Cast from uint to int before GetPlural; 5u stays 5, while counts above int.MaxValue
            // wrap negative in an unchecked context.
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural2);
        }

        protected override string GetCorrectDeclensionOfItemTitleForOperationDetail(uint itemsCount)
        {
            return LocalizationManager.Current.GetPlural((int)itemsCount, Resources.NetworkGroupPlural2);
        }
    }
}
