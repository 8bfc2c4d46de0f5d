/*
 * Runs the initial network deployment as a fixed sequence of steps and turns their start and
 * completion events into progress notifications. A step's handlers are attached only while that
 * step executes. Completion of the whole operation is reported only after every step has returned.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	/// <summary>
	/// Класс задачи для развертывания первоначальной сети
	/// </summary>
	public class InitialNetworkDeployer
	{
		#region Properties
		/// <summary>
		/// Must be assigned before DeployInitialNetwork is called, which uses it without a null
		/// check.
		/// </summary>
		public IOperationProgressNotifier Notifier { get; set; }
		#endregion

		#region Methods

		/// <summary>
		/// Разворачивание первоначальной сети
		/// </summary>
		/// <param name="deployParams"></param>
		public virtual void DeployInitialNetwork(InitialNetworkDeploymentRequest deployParams)
		{
			// The step list and the counters are rebuilt on every call.
			InitSteps(deployParams.IsGenerateDictionaries);
			Notifier.NotifyAboutOperationStarted((uint)totalStepsCount, null);
			foreach (var step in deploymentSteps)
			{
				step.StepCompleted += StepCompleted;
				step.StepStarted += StepStarted;

				try
				{
					// An exception leaves the loop after the handlers are detached, so later steps
					// don't run and NotifyAboutOperationCompleted is not called.
					step.ExecuteDeploymentStep(deployParams);
				}
				finally
				{
					step.StepCompleted -= StepCompleted;
					step.StepStarted -= StepStarted;
				}
			}
			Notifier.NotifyAboutOperationCompleted(true);

		}

        private void InitSteps(bool isCreateDictinaries)
		{
			deploymentSteps.Clear();
			doneCount = 0;
			previousPercent = 0;
			deploymentSteps.Add(new ClearNetworkObjectsStep());
			deploymentSteps.Add(new CreateNetworkStep());
			deploymentSteps.Add(new CreateCoordinatorsStep());
			deploymentSteps.Add(new CreateWorkstationsStep());
			deploymentSteps.Add(new CreateUsersStep());
			deploymentSteps.Add(new LinkWorkstationsAndUsersStep());
			deploymentSteps.Add(new RegisterCoordinatorsInAppliedTasksStep());
			deploymentSteps.Add(new RegisterWorkstationsInAppliedTasksStep());
			deploymentSteps.Add(new CreateInterServerChannelsStep());

			var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
			// The dictionary step is appended only when requested and the license check returns
			// false, so the total is 9 or 10 steps.
			if (isCreateDictinaries 
				&& !licenseContainer.LicensePool.IsVipNetVersionLessThanAssemblyVersion())
			{
				deploymentSteps.Add(new CreateDictionaryStep());
			}

			totalStepsCount = deploymentSteps.Count;
		}

		private void StepCompleted(object sender, DeployStepEventArgs e)
		{
			doneCount++;
			var percent = doneCount * 100.0 / totalStepsCount;
			// Progress is reported only when it rose by at least 5 points since the last report.
			// Example: with 10 steps each completion adds 10 points and is reported; with 9 steps
			// each adds about 11.1.
			if (percent - previousPercent >= 5)
			{
				Notifier.NotifyAboutOperationProgress(
					string.Format(Resources.Completed, e.StepDescription),
					(uint)doneCount);
				previousPercent = percent;
			}
		}

		private void StepStarted(object sender, DeployStepEventArgs e)
		{
			// Start messages are not throttled and carry the number of steps finished so far.
			Notifier.NotifyAboutOperationProgress(
				string.Format(Resources.Executioning, e.StepDescription),
				(uint)doneCount);
		}
		#endregion

		#region Fields
		private readonly List<IInitialNetworkDeployStep> deploymentSteps = new List<IInitialNetworkDeployStep>();
		private int doneCount;
		private double previousPercent;
		private int totalStepsCount;
		#endregion
	}
}
