/*
 * Updates a network's trusted gate coordinator when the Gateway import files differ and the
 * operation cache reports that the trusted gateway's coordinator has changed. The new operation
 * goes both into the returned container and into the cache.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
	using System;
	using System.Collections.Generic;

	using Contracts;
	using Contracts.Operations;

	public class GatewayAnalyzer : ImportEntityAnalyzerBase
	{
		private readonly IImportDelta gateway;

		public GatewayAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData)
			: base(deltaContainer, operationCache, currentErrorData, previousErrorData)
		{
			this.gateway = this.DeltaContainer[ImportFileType.Gateway];
		}

		public override IOperationContainer Analyze()
		{
			var container = new OperationContainerBase();
			
			if(!this.gateway.AreFilesEquals())
			{
				if(this.TrustedGateway == null)
				{
					return container;
				}

				if(this.OperationCache.HasTrustedGatewayCoordinatorChanged(this.TrustedGateway.Item2))
				{
					// The coordinator is looked up by both numbers written as four-digit uppercase
					// hex and joined: network 10 and coordinator 1 give "000A0001".
					var gatewayId = this.OperationCache.GetEntityObjectByInnerNetworkIdentifier(string.Concat(TrustedGateway.Item1.ToString("X4"), TrustedGateway.Item2.ToString("X4")), DomainModel.Coordinator);
					var networkId = this.OperationCache.GetNetworkByNumber(this.TrustedGateway.Item1);

					// Nothing is emitted unless both the coordinator and the network are known.
					if(gatewayId != Guid.Empty && networkId != Guid.Empty)
					{
						var operation = this.OperationFactory.CreateOperation(DomainModel.Network, OperationMode.Update);
						operation.OperationData.Add("Id", networkId);
						operation.OperationData.Add("TrustedGateCoordinator", gatewayId);
						container.Add(operation);
						this.OperationCache.Add(operation);
					}
				}
			}

			return container;
		}
	}
}
