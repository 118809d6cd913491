// Stand-in for the A* Pathfinding Project's Pathfinding.AstarData: the graphs of an AstarPath object and their serialization.
//
// The bytes (SerializeGraphs writes them, DeserializeGraphs reads them; a plain format of the stand-in's own, not A*'s zip):
//   "APG1", int32 version (1), int32 graph count, then per graph:
//     string graph type (full name), string name, uint32 initialPenalty, int32 n + n bytes: the graph's SerializeExtraInfo;
//   then per graph: int32 node count, per node (in the graph's GetNodes order): int32 n + n bytes: SerializeReferences.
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

		public byte[] GetData() { return data; }

		public void SetData(byte[] bytes) { data = bytes; }

		#region graphs

		public Type[] graphTypes
		{
			get
			{
				List<Type> result = new List<Type>();
				foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try { types = a.GetTypes(); }
					catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
					foreach (Type t in types)
					{
						if (t != null && !t.IsAbstract && typeof(NavGraph).IsAssignableFrom(t)) result.Add(t);
					}
				}
				return result.ToArray();
			}
		}

		public NavGraph AddGraph(Type type)
		{
			if (type == null || !typeof(NavGraph).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("No NavGraph of type '" + type + "' could be found");
				return null;
			}
			return AddGraph((NavGraph)Activator.CreateInstance(type, true));
		}

		public NavGraph AddGraph(string type)
		{
			return AddGraph(FindType(type));
		}

		public NavGraph AddGraph(NavGraph graph)
		{
			if (graph == null) return null;
			graph.active = Owner;
			graph.graphIndex = (uint)graphs.Length;
			NavGraph[] next = new NavGraph[graphs.Length + 1];
			Array.Copy(graphs, next, graphs.Length);
			next[graphs.Length] = graph;
			graphs = next;
			graph.Awake();
			return graph;
		}

		public bool RemoveGraph(NavGraph graph)
		{
			int i = Array.IndexOf(graphs, graph);
			if (i < 0) return false;
			graph.OnDestroy();
			List<NavGraph> list = new List<NavGraph>(graphs);
			list.RemoveAt(i);
			graphs = list.ToArray();
			for (int j = 0; j < graphs.Length; j++) graphs[j].graphIndex = (uint)j;
			return true;
		}

		public void ClearGraphs()
		{
			foreach (NavGraph g in graphs)
			{
				if (g != null) g.OnDestroy();
			}
			graphs = new NavGraph[0];
		}

		public NavGraph FindGraphOfType(Type type)
		{
			foreach (NavGraph g in graphs)
			{
				if (g != null && type.IsInstanceOfType(g)) return g;
			}
			return null;
		}

		public IEnumerable<NavGraph> FindGraphsOfType(Type type)
		{
			foreach (NavGraph g in graphs)
			{
				if (g != null && type.IsInstanceOfType(g)) yield return g;
			}
		}

		public int GetGraphIndex(NavGraph graph)
		{
			return Array.IndexOf(graphs, graph);
		}

		public static NavGraph GetGraph(GraphNode node)
		{
			AstarPath a = AstarPath.active;
			if (node == null || a == null) return null;
			NavGraph[] gs = a.astarData.graphs;
			uint i = node.GraphIndex;
			return i < gs.Length ? gs[i] : null;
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

		public byte[] SerializeGraphs()
		{
			List<List<GraphNode>> nodes = NodesByGraph();
			Dictionary<GraphNode, int> ids = new Dictionary<GraphNode, int>();
			foreach (List<GraphNode> list in nodes)
			{
				foreach (GraphNode n in list)
				{
					if (!ids.ContainsKey(n)) ids[n] = ids.Count;
				}
			}
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms, Encoding.UTF8))
			{
				w.Write(Encoding.ASCII.GetBytes(C_MAGIC));
				w.Write(C_VERSION);
				w.Write(graphs.Length);
				for (int gi = 0; gi < graphs.Length; gi++)
				{
					NavGraph g = graphs[gi];
					w.Write(g == null ? "" : g.GetType().FullName);
					w.Write(g == null ? "" : g.name ?? "");
					w.Write(g == null ? 0u : g.initialPenalty);
					byte[] extra = new byte[0];
					if (g != null)
					{
						using (MemoryStream gs = new MemoryStream())
						using (BinaryWriter gw = new BinaryWriter(gs, Encoding.UTF8))
						{
							g.SerializeExtraInfo(new GraphSerializationContext(gw, gi, ids));
							gw.Flush();
							extra = gs.ToArray();
						}
					}
					w.Write(extra.Length);
					w.Write(extra);
				}
				for (int gi = 0; gi < graphs.Length; gi++)
				{
					w.Write(nodes[gi].Count);
					foreach (GraphNode n in nodes[gi])
					{
						using (MemoryStream ns = new MemoryStream())
						using (BinaryWriter nw = new BinaryWriter(ns, Encoding.UTF8))
						{
							n.SerializeReferences(new GraphSerializationContext(nw, gi, ids));
							nw.Flush();
							byte[] refs = ns.ToArray();
							w.Write(refs.Length);
							w.Write(refs);
						}
					}
				}
				w.Flush();
				data = ms.ToArray();
				return data;
			}
		}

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
