// Stand-in for the A* Pathfinding Project's Pathfinding.NavGraph, IUpdatableGraph, NNConstraint, NNInfo and the global
// OnScanStatus/Progress/GraphUpdateThreading (where A* 3.x keeps them). A graph owns its nodes and lists them through
// GetNodes; the nearest-node search here walks those nodes.
using System;
using Pathfinding.Serialization;
using UnityEngine;

public delegate void OnScanStatus(Pathfinding.Progress progress);

/// <summary>
/// Only UnityThread is defined in this stub, while the A* Pathfinding Project's enum also has
/// values for updating graphs on a separate thread.
/// </summary>
public enum GraphUpdateThreading
{
	UnityThread = 0
}

namespace Pathfinding
{
	public struct Progress
	{
		public float progress;
		public string description;

		public Progress(float p, string d)
		{
			progress = p;
			description = d;
		}
	}

	public interface IUpdatableGraph
	{
		void UpdateArea(GraphUpdateObject o);
		void UpdateAreaInit(GraphUpdateObject o);
		GraphUpdateThreading CanUpdateAsync(GraphUpdateObject o);
	}

	public class NNConstraint
	{
		public int graphMask = -1;
		public bool constrainArea;
		public int area = -1;
		public bool constrainWalkability = true;
		public bool walkable = true;
		public bool distanceXZ;
		public bool constrainTags = true;
		public int tags = -1;
		public bool constrainDistance = true;

		public virtual bool SuitableGraph(int graphIndex, NavGraph graph)
		{
			return ((graphMask >> graphIndex) & 1) != 0;
		}

		public virtual bool Suitable(GraphNode node)
		{
			if (constrainWalkability && node.Walkable != walkable) return false;
			if (constrainArea && area >= 0 && node.Area != area) return false;
			if (constrainTags && ((tags >> (int)node.Tag) & 1) == 0) return false;
			return true;
		}

		public static NNConstraint Default { get { return new NNConstraint(); } }

		public static NNConstraint None
		{
			get
			{
				return new NNConstraint { constrainWalkability = false, constrainArea = false, constrainTags = false, constrainDistance = false, graphMask = -1 };
			}
		}
	}

	public class PathNNConstraint : NNConstraint
	{
		/// <summary>
		/// This stub's Default leaves constrainArea false, unlike the A* Pathfinding Project, whose
		/// PathNNConstraint.Default turns constrainArea on.
		/// </summary>
		public static new PathNNConstraint Default { get { return new PathNNConstraint(); } }

		/// <summary>
		/// A null node leaves the constraint unchanged in this stub, unlike the A* Pathfinding
		/// Project, which turns constrainArea off then.
		/// </summary>
		public virtual void SetStart(GraphNode node)
		{
			if (node != null) area = (int)node.Area;
		}
	}

	public struct NNInfo
	{
		public GraphNode node;
		public GraphNode constrainedNode;
		public Vector3 clampedPosition;
		public Vector3 constClampedPosition;

		public NNInfo(GraphNode node)
		{
			this.node = node;
			constrainedNode = null;
			clampedPosition = node == null ? Vector3.zero : (Vector3)node.position;
			constClampedPosition = Vector3.zero;
		}

		public void SetConstrained(GraphNode constrainedNode, Vector3 clampedPosition)
		{
			this.constrainedNode = constrainedNode;
			constClampedPosition = clampedPosition;
		}

		public static explicit operator Vector3(NNInfo ob) { return ob.clampedPosition; }
		public static explicit operator GraphNode(NNInfo ob) { return ob.node; }
	}

	public abstract class NavGraph
	{
		public AstarPath active;
		public uint graphIndex;
		public string name;
		public uint initialPenalty;
		public bool open;
		public Matrix4x4 matrix = Matrix4x4.identity;

		public abstract void GetNodes(GraphNodeDelegateCancelable del);

		public abstract void ScanInternal(OnScanStatus statusCallback);

		public void Scan()
		{
			ScanInternal(null);
		}

		public virtual void Awake() { }

		public virtual void OnDestroy()
		{
			GetNodes(node => { node.Destroy(); return true; });
		}

		public virtual void OnDrawGizmos(bool drawNodes) { }

		public virtual void SerializeExtraInfo(GraphSerializationContext ctx) { }

		public virtual void DeserializeExtraInfo(GraphSerializationContext ctx) { }

		public virtual void PostDeserialization() { }

		public NNInfo GetNearest(Vector3 position) { return GetNearest(position, NNConstraint.None); }

		public NNInfo GetNearest(Vector3 position, NNConstraint constraint) { return GetNearest(position, constraint, null); }

		// The nearest node of all, and the nearest that suits the constraint (within the AstarPath's
		// maxNearestNodeDistance when the constraint limits the distance).
		public virtual NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
		{
			float maxDist = constraint != null && constraint.constrainDistance && !ReferenceEquals(active, null) ? active.maxNearestNodeDistance : float.PositiveInfinity;
			float maxDistSqr = float.IsPositiveInfinity(maxDist) ? float.PositiveInfinity : maxDist * maxDist;
			bool xz = constraint != null && constraint.distanceXZ;
			float minDist = float.PositiveInfinity, minConstDist = float.PositiveInfinity;
			GraphNode minNode = null, minConstNode = null;
			GetNodes(node =>
			{
				Vector3 d = position - (Vector3)node.position;
				if (xz) d.y = 0f;
				float dist = d.sqrMagnitude;
				if (dist < minDist) { minDist = dist; minNode = node; }
				if (dist < minConstDist && dist <= maxDistSqr && (constraint == null || constraint.Suitable(node)))
				{
					minConstDist = dist;
					minConstNode = node;
				}
				return true;
			});
			NNInfo info = new NNInfo(minNode);
			if (minConstNode != null) info.SetConstrained(minConstNode, (Vector3)minConstNode.position);
			return info;
		}
	}
}
