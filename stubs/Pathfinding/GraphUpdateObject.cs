// Stand-in for the A* Pathfinding Project's Pathfinding.GraphUpdateObject: an area of the graph whose nodes change
// walkability, tag or penalty, applied by AstarPath.UpdateGraphs through the graphs' IUpdatableGraph.UpdateArea.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
	public class GraphUpdateObject
	{
		public Bounds bounds;
		public NNConstraint nnConstraint = NNConstraint.None;
		public int addPenalty;
		public bool modifyWalkability;
		public bool setWalkability;
		public bool modifyTag;
		public int setTag;
		public bool trackChangedNodes;
		public List<GraphNode> changedNodes;

		private List<uint> m_backupData;

		public GraphUpdateObject() { }

		public GraphUpdateObject(Bounds b)
		{
			bounds = b;
		}

		// Called by a graph for each node it is about to change (keeps the old state when tracking).
		public virtual void WillUpdateNode(GraphNode node)
		{
			if (!trackChangedNodes || node == null) return;
			if (changedNodes == null) { changedNodes = new List<GraphNode>(); m_backupData = new List<uint>(); }
			changedNodes.Add(node);
			m_backupData.Add(node.Penalty);
			m_backupData.Add(node.Flags);
		}

		// The change for one node inside the area.
		public virtual void Apply(GraphNode node)
		{
			if (nnConstraint != null && !nnConstraint.Suitable(node)) return;
			node.Penalty = (uint)(node.Penalty + addPenalty);
			if (modifyWalkability) node.Walkable = setWalkability;
			if (modifyTag) node.Tag = (uint)setTag;
		}
	}
}
