/*
 * Graph node for a path search. Edges are one-way entries in NearestVertices, MinimumPath starts
 * at the given maximum, Previous starts null and SecondVertex points to the vertex itself. Reset
 * restores those three values without touching the edges.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Directories
{
	public class Vertex
	{
		public int Id { get; set; }

		public int MinimumPath { get; set; }

		public List<Vertex> NearestVertices { get; set; }

		public Vertex Previous { get; set; }

		public Vertex SecondVertex { get; set; }

		public Vertex(int id, int maxPath)
		{
			this.Id = id;
			this.MinimumPath = maxPath;
			this.Previous = null;
			this.SecondVertex = this;
			this.NearestVertices = new List<Vertex>();
		}

		public void AddEdge(Vertex next)
		{
			this.NearestVertices.Add(next);
		}

		public void Reset(int maxPath)
		{
			this.MinimumPath = maxPath;
			this.Previous = null;
			this.SecondVertex = this;
		}
	}
}
