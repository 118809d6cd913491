// Stand-in for the A* Pathfinding Project's Pathfinding.Serialization.GraphSerializationContext (binary reader/writer handed to
// the graphs and nodes, node identifiers for references). The JsonFx attributes are in JsonFx.cs.
using System;
using System.Collections.Generic;
using System.IO;

namespace Pathfinding.Serialization
{
	public class GraphSerializationContext
	{
		public readonly BinaryReader reader;
		public readonly BinaryWriter writer;
		public readonly int graphIndex;

		private readonly Dictionary<GraphNode, int> m_ids;
		private readonly GraphNode[] m_nodes;

		// Writing: identifiers are the nodes' positions in the list of every node being written.
		internal GraphSerializationContext(BinaryWriter writer, int graphIndex, Dictionary<GraphNode, int> ids)
		{
			this.writer = writer;
			this.graphIndex = graphIndex;
			m_ids = ids;
		}

		// Reading: an identifier is an index into the nodes read back, in the same order.
		internal GraphSerializationContext(BinaryReader reader, int graphIndex, GraphNode[] nodes)
		{
			this.reader = reader;
			this.graphIndex = graphIndex;
			m_nodes = nodes;
		}

		public int GetNodeIdentifier(GraphNode node)
		{
			if (node == null) return -1;
			int id;
			// A node outside the written set throws here; A* returns the node's own NodeIndex with
			// no lookup.
			if (m_ids == null || !m_ids.TryGetValue(node, out id)) throw new Exception("Trying to get the identifier of a node that is not being serialized");
			return id;
		}

		public GraphNode GetNodeFromIdentifier(int id)
		{
			if (m_nodes == null) throw new Exception("Calling GetNodeFromIdentifier before all nodes have been loaded");
			if (id == -1) return null;
			if (id < 0 || id >= m_nodes.Length) throw new Exception("Invalid node identifier " + id);
			return m_nodes[id];
		}
	}
}
