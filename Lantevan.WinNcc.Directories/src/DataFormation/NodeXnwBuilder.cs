/*
 * For each requested coordinator node and each active trusted network, this computes a record
 * holding the network's gate coordinator pair and the next coordinator on a fewest-hop path toward
 * the network's own gate. InitializeCommonData does all its reading in one new read-uncommitted
 * transaction. It fetches the networks and lets InitCache reset the per-node lists and build one
 * shortest-path tree per own gate from a directed coordinator graph. It then fills those lists.
 * FillXnwForNode hands back a list built by the latest InitializeCommonData call, so that call
 * must come first.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using QuikGraph;
using QuikGraph.Algorithms;

namespace Lantevan.WinNcc.Directories.DataFormation
{
    public class NodeXnwBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Shortest-path lookups keyed by an own gate coordinator's number inside its network; each
        /// answers the path from that gate to a given vertex. Entries are overwritten by key and
        /// not cleared between initializations.
        /// </summary>
        private readonly IDictionary<int, TryFunc<int, IEnumerable<SEquatableEdge<int>>>> spTrees = new Dictionary<int, TryFunc<int, IEnumerable<SEquatableEdge<int>>>>();
        /// <summary>
        /// Record list per requested node id, replaced as a whole by InitCache on each
        /// initialization.
        /// </summary>
        private Dictionary<int, List<NodeXnwRecord>> internalCache = new Dictionary<int, List<NodeXnwRecord>>();

        /// <summary>
        /// Throws KeyNotFoundException for a node id that was not among the targets of the last
        /// InitializeCommonData call; the list instance itself is returned.
        /// </summary>
        public IEnumerable<NodeXnwRecord> FillXnwForNode(int nodeId)
        {
            return this.internalCache[nodeId];
        }

        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            var options = new System.Transactions.TransactionOptions();
            options.IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted;
            // The options ask for a new transaction with read-uncommitted isolation, so these
            // reads do not wait on other transactions' locks.
            using (var decorator = new TransactionScopeDecorator(System.Transactions.TransactionScopeOption.RequiresNew, options))
            {
                using (var repository = new EntityRepository(new UnitOfWork()))
                {
                    IEnumerable<Network> networks = repository.GetActiveTrustedNetworks();
                    // Must run before the loop, because it creates the empty list for every target
                    // and the path trees that the loop looks up.
                    this.InitCache(targetNodes, networks, repository);

                    System.Collections.Generic.Dictionary<Network, GateCoordinators> gates = networks.ToDictionary(
                        i => i, 
                        i => new GateCoordinators 
                                            {
                                                OwnGateCoordinator = i.OwnGateCoordinator, TrustedGateCoordinator = i.TrustedGateCoordinator 
                                            });

                    foreach (int nodeId in targetNodes)
                    {
                        // The node id is used as a Coordinator id, and that coordinator's number
                        // inside its network is the graph vertex searched for.
                        Coordinator targetCoordinator = repository.GetById<Coordinator>(nodeId);
                        int ownCoordinatorNumber = targetCoordinator.NumberInsideNetwork;
                        foreach (Network network in networks)
                        {
                            GateCoordinators gateCoordinators = gates[network];
                            // Stays 0 when the node is itself this network's own gate, or when the
                            // gate has no path to it.
                            int numberOfNextCoordinator = 0;
                            if (gateCoordinators.OwnGateCoordinator.NumberInsideNetwork != ownCoordinatorNumber)
                            {
                                TryFunc<int, IEnumerable<SEquatableEdge<int>>> tries = this.spTrees[gateCoordinators.OwnGateCoordinator.NumberInsideNetwork];
                                IEnumerable<SEquatableEdge<int>> path;
                                // The tree yields the edges from the gate to this node, and the
                                // Source of the last edge is the vertex just before the node.
                                // Example: path 5→3→7 for node 7 gives edges (5,3),(3,7), so the
                                // next coordinator is 3.
                                numberOfNextCoordinator = tries(ownCoordinatorNumber, out path) ? path.LastOrDefault().Source : 0;
                            }

                            NodeXnwRecord record = GetRecord(gateCoordinators, network, numberOfNextCoordinator);
                            this.internalCache[nodeId].Add(record);
                        }
                    }

                    // Marks the scope complete only after every record is built; an exception
                    // above skips this.
                    decorator.Complete();
                }
            }
        }

        /// <summary>
        /// Copies the own gate's number, the network number and the trusted gate's number,
        /// identifier and name into one record, plus the computed next-hop number.
        /// </summary>
        private static NodeXnwRecord GetRecord(GateCoordinators gateCoordinators, Network network, int numberOfNextCoordinator)
        {
            var record = new NodeXnwRecord
                {
                    OwnCoordinatorNumber = gateCoordinators.OwnGateCoordinator.NumberInsideNetwork,
                    TrustedNetworkNumber = network.Number,
                    TrustedCoordinatorNumber = gateCoordinators.TrustedGateCoordinator.NumberInsideNetwork,
                    TrustedCoordinatorIdentifier = gateCoordinators.TrustedGateCoordinator.InnerNetworkIdentifier,
                    Name = gateCoordinators.TrustedGateCoordinator.Name,
                    NumberNextCoordinator = numberOfNextCoordinator
                };
            return record;
        }

        /// <summary>
        /// Vertices are own coordinators' numbers inside their networks. Each pair from the stored
        /// procedure adds one directed edge FirstValue→SecondValue, so paths follow only that
        /// direction.
        /// </summary>
        private AdjacencyGraph<int, SEquatableEdge<int>> CreateXnwGraph(IEntityRepository repository)
        {
            var graph = new AdjacencyGraph<int, SEquatableEdge<int>>();
            IList<int> numbers = repository.GetNumberInsideNetworksForOwnCoordinators();
            foreach (int number in numbers)
            {
                graph.AddVertex(number);
            }

            foreach (IntegerPair pair in this.GetCoordinatorsForXnw(repository))
            {
                graph.AddEdge(new SEquatableEdge<int>(pair.FirstValue, pair.SecondValue));
            }

            return graph;
        }

        private List<IntegerPair> GetCoordinatorsForXnw(IEntityRepository repository)
        {
            return repository.ExecuteStoreQuery<IntegerPair>("Ncc.usp_GetCoordinatorsForXnw").ToList();
        }

        /// <summary>
        /// With no networks the graph is not built, since no tree would be looked up. Each
        /// network's own gate number becomes a Dijkstra root with every edge costing 1, giving
        /// fewest-hop paths; networks sharing a gate number share one entry.
        /// </summary>
        private void InitCache(IEnumerable<int> targetNodes, IEnumerable<Network> networks, IEntityRepository repository)
        {
            this.internalCache = targetNodes.ToDictionary(
                i => i,
                i => new List<NodeXnwRecord>());

            if (!networks.Any())
            {
                return;
            }
            var graph = this.CreateXnwGraph(repository);
            foreach (Network network in networks)
            {
                int key = network.OwnGateCoordinator.NumberInsideNetwork;
                this.spTrees[key] = graph.ShortestPathsDijkstra(e => 1, key);
            }
        }

        /// <summary>
        /// The own and trusted gate coordinators of one network, looked up per network in the node
        /// loop.
        /// </summary>
        private sealed class GateCoordinators
        {
            public Coordinator OwnGateCoordinator { get; set; }

            public Coordinator TrustedGateCoordinator { get; set; }
        }
    }
}
