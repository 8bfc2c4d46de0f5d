/*
 * Holds one shared instance of each dictionary builder, a node map graph and the own network's id,
 * and hands them to each DirectoriesManager it resolves from the service locator. The constructor
 * looks up the network id once, and InitializeCommonData loads the builders for a set of node ids
 * and replaces the graph. GetDirectoriesManager passes the graph object current at call time.
 * Managers resolved before InitializeCommonData therefore keep the uninitialized graph from the
 * constructor, while the shared builders still see the loaded data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Directories
{
	public class DirectoriesManagerFactory
	{
		private readonly ApaBuilder apaBuilder;

		private readonly ApcBuilder apcBuilder;

		private readonly ApiBuilder apiBuilder;

		private readonly ApnBuilder apnBuilder;

		private readonly ApsBuilder apsBuilder;

		private readonly ApuBuilder apuBuilder;

		private readonly DnsBuilder dnsBuilder;

		private readonly ExtNetBuilder extNetBuilder;

		private readonly IpLirBuilder ipLirBuilder;

		private readonly DrametecXmlBuilder drametecXmlBuilder;

		private readonly int networkId;

		private readonly NodeXnwBuilder xnwBuilder;

		private NodeMapGraph graphForNodeMap;

		public DirectoriesManagerFactory()
		{
			graphForNodeMap = new NodeMapGraph();
			ipLirBuilder = new IpLirBuilder();
			apaBuilder = new ApaBuilder();
			xnwBuilder = new NodeXnwBuilder();
			apcBuilder = new ApcBuilder();
			apsBuilder = new ApsBuilder();
			apnBuilder = new ApnBuilder();
			apuBuilder = new ApuBuilder();
			// ApiBuilder is the only builder built with a dependency, an ILicenseContainer
			// resolved from the service locator.
			apiBuilder = new ApiBuilder(ServiceLocator.Current.Resolve<ILicenseContainer>(new ResolverOverride[0]));
			dnsBuilder = new DnsBuilder();
			drametecXmlBuilder = new DrametecXmlBuilder();
			extNetBuilder = new ExtNetBuilder();
			// The lookup runs in a new transaction scope with ReadUncommitted isolation. Complete
			// is reached only if the query succeeds, and the scope is disposed in finally either
			// way.
			TransactionOptions transactionOptions = new TransactionOptions
			{
				IsolationLevel = IsolationLevel.ReadUncommitted
			};
			TransactionScopeDecorator transactionScopeDecorator = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOptions);
			try
			{
				using (IEntityRepository entityRepository = new EntityRepository(new UnitOfWork()))
				{
					// The own network number comes from the int registration named
					// "OwnNetworkNumber". It is converted to the network entity's Id, which
					// managers receive as their int dependency.
					int ownNetworkNumber = ServiceLocator.Current.Resolve<int>("OwnNetworkNumber", new ResolverOverride[0]);
					networkId = entityRepository.GetNetworkByNumber(ownNetworkNumber).Id;
					transactionScopeDecorator.Complete();
				}
			}
			finally
			{
				if (transactionScopeDecorator != null)
				{
					((IDisposable)transactionScopeDecorator).Dispose();
				}
			}
		}

		public static NodeMapGraph GetInitializedNodeMapGraph()
		{
			NodeMapGraph nodeMapGraph = new NodeMapGraph();
			nodeMapGraph.InitializeCommonData();
			return nodeMapGraph;
		}

		public DirectoriesManager GetDirectoriesManager()
		{
			// Each override binds a constructor dependency of that type to this factory's object,
			// so every manager resolved here shares the same builders and networkId.
			return ServiceLocator.Current.Resolve<DirectoriesManager>(new ResolverOverride[]
			{
				new DependencyOverride<int>(networkId),
				new DependencyOverride<IpLirBuilder>(ipLirBuilder),
				new DependencyOverride<ApaBuilder>(apaBuilder),
				new DependencyOverride<NodeXnwBuilder>(xnwBuilder),
				new DependencyOverride<ApnBuilder>(apnBuilder),
				new DependencyOverride<ApuBuilder>(apuBuilder),
				new DependencyOverride<ApcBuilder>(apcBuilder),
				new DependencyOverride<ApsBuilder>(apsBuilder),
				new DependencyOverride<ApiBuilder>(apiBuilder),
				new DependencyOverride<DnsBuilder>(dnsBuilder),
				new DependencyOverride<NodeMapGraph>(graphForNodeMap),
				new DependencyOverride<DrametecXmlBuilder>(drametecXmlBuilder),
				new DependencyOverride<ExtNetBuilder>(extNetBuilder)
			});
		}

		public void InitializeCommonData(IEnumerable<int> nodeIds)
		{
			// Replaces the graph with a freshly initialized one on every call, then loads the
			// builders.
			graphForNodeMap = GetInitializedNodeMapGraph();
			InitializeCommonData(nodeIds, graphForNodeMap);
		}

		public void InitializeCommonData(IEnumerable<int> nodeIds, NodeMapGraph precalculatedGraph)
		{
			apaBuilder.InitializeCommonData(nodeIds);
			ipLirBuilder.InitializeCommonData(nodeIds);
			apnBuilder.InitializeCommonData(nodeIds);
			apcBuilder.InitializeCommonData(nodeIds);
			apuBuilder.InitializeCommonData(nodeIds);
			apsBuilder.InitializeCommonData(nodeIds);
			apiBuilder.InitializeCommonData(nodeIds);
			dnsBuilder.InitializeCommonData(nodeIds);
			drametecXmlBuilder.InitializeCommonData(nodeIds);
			extNetBuilder.InitializeCommonData(nodeIds);
			// The graph field is replaced after the builders are loaded, so it reaches only
			// managers resolved afterwards.
			graphForNodeMap = precalculatedGraph;
			var coordinatorsId = new List<int>();
			TransactionOptions transactionOptions = new TransactionOptions
			{
				IsolationLevel = IsolationLevel.ReadUncommitted
			};
			TransactionScopeDecorator transactionScopeDecorator = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, transactionOptions);
			try
			{
				int coordinatorsCount;
				using (IEntityRepository entityRepository = new EntityRepository(new UnitOfWork()))
				{
					// Coordinator ids are fetched only when the count is positive. Otherwise the
					// list stays empty and the node XNW builder is not initialized by this call.
					coordinatorsCount = entityRepository.GetCoordinatorsCountForNodeList(nodeIds);
					if (coordinatorsCount > 0)
						coordinatorsId = entityRepository.GetCoordinatorsByIdList(nodeIds).Select(i => i.Id).ToList();
					transactionScopeDecorator.Complete();
				}
			}
			finally
			{
				if (transactionScopeDecorator != null)
				{
					((IDisposable)transactionScopeDecorator).Dispose();
				}
			}
			if (coordinatorsId.Any())
			{
				xnwBuilder.InitializeCommonData(coordinatorsId);
			}
		}
	}
}
