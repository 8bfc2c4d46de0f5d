/*
 * Provides the wizard's opening page and decides once, in the constructor, whether to warn that
 * the existing network will be recreated. The warning flag is true when the service counts more
 * than zero coordinator or workstation objects. The warning text is a fixed resource. Because the
 * check runs only at construction, objects added or removed afterwards do not change the flag.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Представляет модель страницы "Выбор действия с разворачиваемой сетью"
    /// </summary>
    public class InitialNetworkDeploymentStartPageViewModel : WizardPageViewModel
    {
        #region Constructors

        public InitialNetworkDeploymentStartPageViewModel()
        {
            this.HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";
            this.PageTitle = Resources.CreationOfProtectedNetworkViPNet;
            this.Description = Resources.ThisMasterHelpsCreateStructureOfYourProtectedNetwork;
            this.PageIcon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgInitialNetworkDeployment");
            this.ViewModelTemplate = "InitialNetworkDeploymentStartPageTemplate";
            this.ShowWarningMessage = this.GetShowWarning();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Показывать ли предупреждение о сообщении
        /// </summary>
        public bool ShowWarningMessage { get; private set; }

        /// <summary>
        /// Текст с предупреждением
        /// </summary>
        public string WarningMessage
        {
            get
            { 
                return Resources.ProtectedNetworkViPNetWillBeRecreated;
            }           
        }
        #endregion

        private bool GetShowWarning()
        {
            // Counts coordinators and workstations together in one query, so either kind alone is
            // enough to show the warning.
            QueryObject networkNodesQueryObj = new QueryObject(DomainModel.Coordinator | DomainModel.Workstation, false, false);
            return ViewModel.service.GetObjectsCountByQuery(networkNodesQueryObj) > 0;
        }
    }
}
