using System;
using Lantevan.WinNcc.Contracts.DataContracts;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    /// <summary>
    /// Шаг операции первоначального развертывания сети
    /// </summary>
    internal interface IInitialNetworkDeployStep
    {
        /// <summary>
        /// Происходит, когда этап выполнен.
        /// </summary>
        event EventHandler<DeployStepEventArgs> StepCompleted;

        /// <summary>
        /// Происходит, когда этап начат.
        /// </summary>
        event EventHandler<DeployStepEventArgs> StepStarted;

        /// <summary>
        /// Выполняет этап операции первоначального развертывания сети     
        /// </summary>
        /// <param name="deployParams">Параметры первоначального развертывания сети.</param>
        void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams);
    }
}
