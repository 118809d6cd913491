// Stand-in for the A* Pathfinding Project's Pathfinding.GraphNode (3.x API: constructed with the AstarPath object, A* search
// through its own Open), with the node delegates GraphNodeDelegate and GraphNodeDelegateCancelable.
using System;
using System.Threading;
using Pathfinding.Serialization;
using UnityEngine;

namespace Pathfinding
{
	public delegate void GraphNodeDelegate(GraphNode node);

	public delegate bool GraphNodeDelegateCancelable(GraphNode node);

	public abstract class GraphNode
	{
		private static int s_nextIndex;

		// Bit 0 walkable, bits 1..17 area, bits 19..23 tag, bits 24..31 graph index.
		private const uint C_WALKABLE = 1u;
		private const int C_AREA_SHIFT = 1;
		private const uint C_AREA_MASK = 0x1FFFFu << C_AREA_SHIFT;
		private const int C_TAG_SHIFT = 19;
		private const uint C_TAG_MASK = 31u << C_TAG_SHIFT;
		private const int C_GRAPH_SHIFT = 24;
		private const uint C_GRAPH_MASK = 255u << C_GRAPH_SHIFT;

		private int m_nodeIndex;
		protected uint flags;
		private uint m_penalty;
		private bool m_destroyed;

		public Int3 position;

		// Like A* 3.x, a new node is not walkable until told so; its index is unique in the process.
		protected GraphNode(AstarPath astar)
		{
			m_nodeIndex = Interlocked.Increment(ref s_nextIndex);
			if (!ReferenceEquals(astar, null)) astar.InitializeNode(this);
		}

		public uint Flags
		{
			get { return flags; }
			set { flags = value; }
		}

		public uint Penalty
		{
			get { return m_penalty; }
			set { m_penalty = value; }
		}

		public bool Walkable
		{
			get { return (flags & C_WALKABLE) != 0; }
			set { flags = value ? flags | C_WALKABLE : flags & ~C_WALKABLE; }
		}

		public uint Area
		{
			get { return (flags & C_AREA_MASK) >> C_AREA_SHIFT; }
			set { flags = (flags & ~C_AREA_MASK) | ((value << C_AREA_SHIFT) & C_AREA_MASK); }
		}

		public uint Tag
		{
			get { return (flags & C_TAG_MASK) >> C_TAG_SHIFT; }
			set { flags = (flags & ~C_TAG_MASK) | ((value << C_TAG_SHIFT) & C_TAG_MASK); }
		}

		public uint GraphIndex
		{
			get { return (flags & C_GRAPH_MASK) >> C_GRAPH_SHIFT; }
			set { flags = (flags & ~C_GRAPH_MASK) | ((value << C_GRAPH_SHIFT) & C_GRAPH_MASK); }
		}

		public virtual void Destroy()
		{
			m_destroyed = true;
		}

		#region connections

		public abstract void GetConnections(GraphNodeDelegate del);

		public abstract void AddConnection(GraphNode node, uint cost);

		public abstract void RemoveConnection(GraphNode node);

		public abstract void ClearConnections(bool alsoReverse);

		public virtual bool ContainsConnection(GraphNode node)
		{
			bool found = false;
			GetConnections(other => { if (ReferenceEquals(other, node)) found = true; });
			return found;
		}

		#endregion

		#region search

		// Adds the neighbours of this node to the open list of the search (the graph's own relaxation).
		public abstract void Open(Path path, PathNode pathNode, PathHandler handler);

		public void UpdateG(Path path, PathNode pathNode)
		{
			uint parentG = pathNode.parent == null ? 0u : pathNode.parent.G;
			pathNode.G = parentG + pathNode.cost + path.GetTraversalCost(this);
		}

		// Updates G of this node and of every node whose path goes through it, and puts them back on the open list.
		public virtual void UpdateRecursiveG(Path path, PathNode pathNode, PathHandler handler)
		{
			UpdateG(path, pathNode);
			handler.PushNode(pathNode);
			GetConnections(other =>
			{
				PathNode otherPN = handler.GetPathNode(other);
				if (otherPN.parent == pathNode && otherPN.pathID == handler.PathID) other.UpdateRecursiveG(path, otherPN, handler);
			});
		}

		#endregion

		#region serialization

		public virtual void SerializeNode(GraphSerializationContext ctx)
		{
			ctx.writer.Write(Penalty);
			ctx.writer.Write(Flags);
		}

		public virtual void DeserializeNode(GraphSerializationContext ctx)
		{
			Penalty = ctx.reader.ReadUInt32();
			Flags = ctx.reader.ReadUInt32();
		}

		public virtual void SerializeReferences(GraphSerializationContext ctx) { }

		public virtual void DeserializeReferences(GraphSerializationContext ctx) { }

		#endregion
	}
}
