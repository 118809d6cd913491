// Stand-in for the A* Pathfinding Project's Pathfinding.PathNode and PathHandler: the search state of each node (parent,
// costs, the id of the search that last touched it) and the open list, a binary heap on F = G + H.
using System.Collections.Generic;

namespace Pathfinding
{
	public class PathNode
	{
		public GraphNode node;
		public PathNode parent;
		public ushort pathID;
		public uint cost;
		public uint G;
		public uint H;

		internal uint m_heapF;		// F when last pushed

		public uint F { get { return G + H; } }
	}

	public class PathHandler
	{
		private struct Entry
		{
			public uint f;
			public long order;
			public PathNode node;
		}

		private readonly Dictionary<GraphNode, PathNode> m_nodes = new Dictionary<GraphNode, PathNode>();
		private readonly List<Entry> m_heap = new List<Entry>();
		private ushort m_pathID;
		private long m_order;

		public ushort PathID { get { return m_pathID; } }

		// Starts a new search: a new id (the node states of earlier searches become stale) and an empty open list.
		public void InitializeForPath(Path p)
		{
			m_pathID++;
			if (m_pathID == 0)
			{
				m_nodes.Clear();
				m_pathID = 1;
			}
			// Here the handler gives the path its id; A*'s InitializeForPath takes the id the path
			// already has.
			p.pathID = m_pathID;
			m_heap.Clear();
		}

		public PathNode GetPathNode(GraphNode node)
		{
			PathNode pn;
			if (!m_nodes.TryGetValue(node, out pn))
			{
				pn = new PathNode { node = node };
				m_nodes[node] = pn;
			}
			return pn;
		}

		public void PushNode(PathNode node)
		{
			node.m_heapF = node.F;
			Entry e = new Entry { f = node.F, order = m_order++, node = node };
			m_heap.Add(e);
			int i = m_heap.Count - 1;
			while (i > 0)
			{
				int parent = (i - 1) / 2;
				if (!Less(m_heap[i], m_heap[parent])) break;
				Swap(i, parent);
				i = parent;
			}
		}

		public bool HeapEmpty()
		{
			Prune();
			return m_heap.Count == 0;
		}

		// The open node with the lowest F (ties: first pushed); entries left behind by a later push of the node are skipped.
		public PathNode PopNode()
		{
			Prune();
			if (m_heap.Count == 0) return null;
			return Take().node;
		}

		private void Prune()
		{
			while (m_heap.Count > 0)
			{
				Entry top = m_heap[0];
				if (top.f == top.node.m_heapF && top.node.pathID == m_pathID) return;
				Take();
			}
		}

		private Entry Take()
		{
			Entry top = m_heap[0];
			int last = m_heap.Count - 1;
			m_heap[0] = m_heap[last];
			m_heap.RemoveAt(last);
			int i = 0;
			int n = m_heap.Count;
			while (true)
			{
				int l = 2 * i + 1, r = l + 1, best = i;
				if (l < n && Less(m_heap[l], m_heap[best])) best = l;
				if (r < n && Less(m_heap[r], m_heap[best])) best = r;
				if (best == i) break;
				Swap(i, best);
				i = best;
			}
			top.node.m_heapF = uint.MaxValue;
			return top;
		}

		private static bool Less(Entry a, Entry b)
		{
			return a.f < b.f || (a.f == b.f && a.order < b.order);
		}

		private void Swap(int a, int b)
		{
			Entry t = m_heap[a];
			m_heap[a] = m_heap[b];
			m_heap[b] = t;
		}

		internal void Clear()
		{
			m_nodes.Clear();
			m_heap.Clear();
		}
	}
}
