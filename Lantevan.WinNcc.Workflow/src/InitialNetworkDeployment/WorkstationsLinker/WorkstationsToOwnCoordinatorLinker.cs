/*
 * Passes the user-linking flag to the shared base class; its linking method has an empty body and
 * makes no links.
 */
namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker
{
    class WorkstationsToOwnCoordinatorLinker :BaseWorkstationsAndUsersLinker, IWorkstationsAndUsersLinker
    {

        internal WorkstationsToOwnCoordinatorLinker(bool linkUsers) : base(linkUsers)
        {
        }


        public void LinkWorkstationsAndUsers()
        {
           
        }

        
    }
}
