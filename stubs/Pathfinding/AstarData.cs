// Stand-in for the A* Pathfinding Project's Pathfinding.AstarData: the graphs of an AstarPath object and their serialization.
//
// The bytes (DeserializeGraphs reads them; a plain format of the stand-in's own, not A*'s zip):
//   "APG1", int32 version (1), int32 graph count, then per graph:
//     string graph type (full name), string name, uint32 initialPenalty, int32 n + n bytes: the graph's extra info (DeserializeExtraInfo);
//   then per graph: int32 node count, per node (in the graph's GetNodes order): int32 n + n bytes: the node's references (DeserializeReferences).
// Node identifiers (GraphSerializationContext.GetNodeIdentifier) are positions in the list of all nodes of all graphs in
// GetNodes order, which reading rebuilds after every graph's DeserializeExtraInfo has made its nodes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Pathfinding.Serialization;
using UnityEngine;

namespace Pathfinding
{
	[Serializable]
	public class AstarData
	{
		private const string C_MAGIC = "APG1";
		private const int C_VERSION = 1;

		[NonSerialized] public AstarPath active;
		[NonSerialized] public NavGraph[] graphs = new NavGraph[0];

		// Graph bytes kept with the object (read in AstarPath.Awake when set).
		public byte[] data;

		private AstarPath Owner { get { return active != null ? active : AstarPath.active; } }

		#region graphs

		public void ClearGraphs()
		{
			foreach (NavGraph g in graphs)
			{
				if (g != null) g.OnDestroy();
			}
			graphs = new NavGraph[0];
		}

		private static Type FindType(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Type t = TypeNames.Resolve(name);
			return t != null && typeof(NavGraph).IsAssignableFrom(t) ? t : null;
		}

		// Every node of every graph, in graph order and each graph's GetNodes order.
		private List<List<GraphNode>> NodesByGraph()
		{
			List<List<GraphNode>> result = new List<List<GraphNode>>();
			for (int gi = 0; gi < graphs.Length; gi++)
			{
				List<GraphNode> list = new List<GraphNode>();
				if (graphs[gi] != null)
				{
					uint index = (uint)gi;
					graphs[gi].GetNodes(n => { n.GraphIndex = index; list.Add(n); return true; });
				}
				result.Add(list);
			}
			return result;
		}

		#endregion

		#region serialization

		public void DeserializeGraphs()
		{
			if (data != null && data.Length > 0) DeserializeGraphs(data);
		}

		// Replaces the graphs with the ones in the bytes.
		public void DeserializeGraphs(byte[] bytes)
		{
			ClearGraphs();
			DeserializeGraphsAdditive(bytes);
		}

		public void DeserializeGraphsAdditive(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0)
			{
				Debug.LogError("No graph data to deserialize");
				return;
			}
			int first = graphs.Length;
			try
			{
				using (MemoryStream ms = new MemoryStream(bytes))
				using (BinaryReader r = new BinaryReader(ms, Encoding.UTF8))
				{
					string magic = Encoding.ASCII.GetString(r.ReadBytes(4));
					if (magic != C_MAGIC) throw new InvalidDataException("not graph data of the A* stand-in (no '" + C_MAGIC + "' header)");
					int version = r.ReadInt32();
					if (version > C_VERSION) throw new InvalidDataException("graph data version " + version + " is newer than " + C_VERSION);
					int count = r.ReadInt32();
					for (int i = 0; i < count; i++)
					{
						string typeName = r.ReadString();
						string name = r.ReadString();
						uint penalty = r.ReadUInt32();
						byte[] extra = r.ReadBytes(r.ReadInt32());
						Type type = FindType(typeName);
						NavGraph g = null;
						if (type == null) Debug.LogError("Graph type '" + typeName + "' not found; the graph is skipped");
						else
						{
							g = (NavGraph)Activator.CreateInstance(type, true);
							g.name = name;
							g.initialPenalty = penalty;
						}
						AddLoaded(g);
						if (g == null) continue;
						using (MemoryStream gs = new MemoryStream(extra))
						using (BinaryReader gr = new BinaryReader(gs, Encoding.UTF8))
						{
							g.DeserializeExtraInfo(new GraphSerializationContext(gr, first + i, null));
						}
					}
					List<List<GraphNode>> byGraph = NodesByGraph();
					List<GraphNode> all = new List<GraphNode>();
					for (int gi = first; gi < graphs.Length; gi++) all.AddRange(byGraph[gi]);
					GraphNode[] table = all.ToArray();
					for (int i = 0; i < count; i++)
					{
						int gi = first + i;
						List<GraphNode> nodes = byGraph[gi];
						int n = r.ReadInt32();
						if (n != nodes.Count) Debug.LogWarning("Graph " + gi + " read " + nodes.Count + " nodes but the data has references for " + n);
						for (int k = 0; k < n; k++)
						{
							byte[] refs = r.ReadBytes(r.ReadInt32());
							if (k >= nodes.Count) continue;
							using (MemoryStream ns = new MemoryStream(refs))
							using (BinaryReader nr = new BinaryReader(ns, Encoding.UTF8))
							{
								nodes[k].DeserializeReferences(new GraphSerializationContext(nr, gi, table));
							}
						}
					}
				}
				for (int gi = first; gi < graphs.Length; gi++)
				{
					if (graphs[gi] != null) graphs[gi].PostDeserialization();
				}
			}
			catch (Exception e)
			{
				Debug.LogError("Graph data could not be read: " + e.Message);
				return;
			}
			if (AstarPath.OnGraphsUpdated != null) AstarPath.OnGraphsUpdated(Owner);
		}

		private void AddLoaded(NavGraph g)
		{
			NavGraph[] next = new NavGraph[graphs.Length + 1];
			Array.Copy(graphs, next, graphs.Length);
			next[graphs.Length] = g;
			graphs = next;
			if (g != null)
			{
				g.active = Owner;
				g.graphIndex = (uint)(graphs.Length - 1);
			}
		}

		#endregion
	}
}
