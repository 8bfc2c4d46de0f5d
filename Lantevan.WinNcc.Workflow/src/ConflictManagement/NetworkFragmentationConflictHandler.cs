/*
 * Checks whether the own-network coordinators are joined into one network by their own interserver
 * channels. It builds an undirected graph with coordinator ids as vertices and channels as edges,
 * labels connected components with QuikGraph, and, unless exactly one component results, raises an
 * UnlinkedSegments conflict with no attached nodes and a serialized list of id groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using static Lantevan.WinNcc.Core.SerializerHelper;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Contracts.QueryObjects;
using QuikGraph;
using QuikGraph.Algorithms;

namespace Lantevan.WinNcc.Workflow.ConflictManagement
{
    [ConflictHandlerUsageAttribute(ConflictTypeNumber.UnlinkedSegments)]
    public class NetworkFragmentationConflictHandler : ConflictHandlerBase
    {
        protected override void CheckConflicts(IEntityRepository repository, ConflictFactory conflictFactory, IEnumerable<INccEntity2> entities = null)
        {
            var queryObject = new QueryObject(DomainModel.Coordinator);
            queryObject.Filters["IsOwnNetwork"] = true;
            var nodes = repository.GetObjectIdsByQuery(queryObject).ToArray();

            var edges = repository.GetOwnInterserverChaneles();
            
            // Vertices are added before edges so that a coordinator without any channel still
            // forms a component of its own.
            var graph = new UndirectedGraph<int, SUndirectedEdge<int>>();
            graph.AddVertexRange(nodes);
            graph.AddEdgeRange(edges.Select(item => new SUndirectedEdge<int>(item.FirstValue, item.SecondValue)));
            var components = new Dictionary<int,int>();
            // Fills the dictionary with vertex id mapped to component index.
            graph.ConnectedComponents(components);
            
            // Grouping by component index: {1:0, 2:0, 3:1} gives [[1,2],[3]], two segments, so a
            // conflict is raised.
            var resultList = components.GroupBy(item => item.Value, item => item.Key).Select(item => item.ToList()).ToList();
            // Exactly one group means the network is connected; with no coordinators the list is
            // empty, its count is 0, and a conflict with an empty list is created.
            if (resultList.Count() == 1)
            {
                return;
            }

            conflictFactory.Create(ConflictTypeNumber.UnlinkedSegments, Enumerable.Empty<NetworkNode>(), DataContractSerializer.Serialize(resultList));
        }
    }
}
