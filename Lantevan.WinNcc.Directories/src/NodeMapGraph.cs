/*
 * Builds an undirected hop graph from NodeMapExt records and remembers each vertex's coordinator
 * number. For a given coordinator it yields routing records: each vertex two or more hops away is
 * paired with the neighbour where its shortest path starts, and each direct neighbour is paired
 * with itself. InitializeCommonData must run first; before that GetRecords yields nothing.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using Lantevan.WinNcc.Edm;
using QuikGraph;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.ShortestPath;

namespace Lantevan.WinNcc.Directories
{
    public class NodeMapGraph
    {
        private readonly Dictionary<int, int> coordinators;

        /// <summary>
        /// Each link is stored as two opposite edges, so paths can be walked from either end.
        /// </summary>
        private readonly BidirectionalGraph<int,Edge<int>> graph;

        public NodeMapGraph()
        {
            graph = new BidirectionalGraph<int, Edge<int>>();
            coordinators = new Dictionary<int, int>();
        }

        public IEnumerable<NodeMapCoordinatorsRecord> GetRecords(Edm.Coordinator coordinator)
        {
            if (coordinator == null)
            {
                throw new ArgumentNullException("coordinator");
            }

            return GetRecordsForCoordinator(coordinator.Id);
        }

        public void InitializeCommonData()
        {
            List<NodeMapExt> nodeMapExtRecords = new NodeMapExtBuilder().FillNodeMapExt();

            foreach (NodeMapExt item in nodeMapExtRecords)
            {
                if (!graph.ContainsVertex(item.Id1))
                {
                    graph.AddVertex(item.Id1);
                    // The coordinator number is stored only when a vertex is first added, so a
                    // later record with a different number for the same id is ignored.
                    coordinators.Add(item.Id1, item.NumberCoordinatorInsideNetwork1);
                }
                if (!graph.ContainsVertex(item.Id2))
                {
                    graph.AddVertex(item.Id2);
                    coordinators.Add(item.Id2, item.NumberCoordinatorInsideNetwork2);
                }
                graph.AddEdge(new Edge<int>(item.Id1, item.Id2));
                graph.AddEdge(new Edge<int>(item.Id2, item.Id1));
            }
        }

        private double GetEdgeCost(Edge<int> edge)
        {
            // A constant cost of 1 makes every Dijkstra distance a hop count.
            return 1;
        }

        private IEnumerable<NodeMapCoordinatorsRecord> GetRecordsForCoordinator(int coordinatorId)
        {
            if (!graph.ContainsVertex(coordinatorId))
            {
                return Enumerable.Empty<NodeMapCoordinatorsRecord>();
            }

            var algorithm = new DijkstraShortestPathAlgorithm<int, Edge<int>>(graph, GetEdgeCost);
            algorithm.Compute(coordinatorId);
            // The source has distance 0 and matches neither filter, so it never appears in the
            // result.
            List<KeyValuePair<int, double>> distances = algorithm.Distances.Where(item => item.Value > 1).ToList();
            var shortestPath = graph.ShortestPathsDijkstra(GetEdgeCost, coordinatorId);
            var result = new List<NodeMapCoordinatorsRecord>();

            foreach (var distanceItem in distances)
            {
                IEnumerable<Edge<int>> pathItem;
                if (!shortestPath(distanceItem.Key, out pathItem))
                {
                    continue;
                }
                var firstEdge = pathItem.FirstOrDefault();
                if (firstEdge != null)
                {
                    var coordinatorNumber = coordinators[distanceItem.Key];
                    // The first edge leaves the source, so its target is the neighbour to route
                    // through; e.g. in the chain A-B-C, computed from A, C is at distance 2 and
                    // gives the record (number of C, number of B).
                    var insideCoordinatorNumber = coordinators[firstEdge.Target];
                    result.Add(new NodeMapCoordinatorsRecord(coordinatorNumber, insideCoordinatorNumber));
                }
            }
            distances = algorithm.Distances.Where(item => item.Value == 1).ToList();
            foreach (var singleDistance in distances)
            {
                int coordinatorItemNumber = coordinators[singleDistance.Key];
                result.Add(new NodeMapCoordinatorsRecord(coordinatorItemNumber, coordinatorItemNumber));
            }
            return result;
        }
    }
}
