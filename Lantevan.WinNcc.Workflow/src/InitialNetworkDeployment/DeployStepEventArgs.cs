/*
 * Carries a step's description to the StepStarted and StepCompleted handlers.
 */
using System;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    public class DeployStepEventArgs : EventArgs
    {
        public string StepDescription { get; set; }
    }
}
