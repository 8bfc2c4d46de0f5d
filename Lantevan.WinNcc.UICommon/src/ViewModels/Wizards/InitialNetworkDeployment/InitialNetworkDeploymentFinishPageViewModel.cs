/*
 * Final page of the initial network deployment wizard. Back and Cancel are disabled, and when the
 * page loads its description is built from the wizard context.
 */
using System;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    public class InitialNetworkDeploymentFinishPageViewModel : WizardPageViewModel
    {
        public InitialNetworkDeploymentFinishPageViewModel()
        {
            this.HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";
            PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            PageTitle = Resources.ProtectedNetworkViPNetIsCreated;
            AllowBack = false;
            AllowCancel = false;
        }

        protected override void OnPageLoadedProtected()
        {
            var context = PageContext as InitialNetworkDeploymentContext;
            // The dictionary-creation hint is left out only when the context is an
            // InitialNetworkDeploymentContext with IsGenerateDictionaries set. A null or different
            // context adds it.
            var generateDictionariesText = context != null && context.IsGenerateDictionaries ? string.Empty : string.Format(Resources.CreateDictionariesOfNetworkNodes, Environment.NewLine);
            Description = string.Format(Resources.ToContinueWithProtectedNetworkSetIndividualParameters, Environment.NewLine, generateDictionariesText);
        }
    }
}
