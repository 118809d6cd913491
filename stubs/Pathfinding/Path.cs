// Stand-in for the A* Pathfinding Project's Pathfinding.Path, ABPath and OnPathDelegate, and the global Heuristic,
// PathState and PathCompleteState. A path is searched by AstarPath (see AstarPath.cs) and handed back to its callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum Heuristic
{
	Manhattan = 0,
	DiagonalManhattan = 1,
	Euclidean = 2,
	None = 3
}

public enum PathState
{
	Created = 0,
	PathQueue = 1,
	Processing = 2,
	ReturnQueue = 3,
	Returned = 4
}

public enum PathCompleteState
{
	NotCalculated = 0,
	Error = 1,
	Complete = 2
}

namespace Pathfinding
{
	public delegate void OnPathDelegate(Path p);

	public abstract class Path
	{
		public OnPathDelegate callback;
		public OnPathDelegate immediateCallback;
		public List<GraphNode> path = new List<GraphNode>();
		public List<Vector3> vectorPath = new List<Vector3>();
		public NNConstraint nnConstraint = PathNNConstraint.Default;
		public Heuristic heuristic = Heuristic.Euclidean;
		public float heuristicScale = 1f;
		public int enabledTags = -1;
		public int[] tagPenalties;
		public int searchedNodes;
		public float duration;
		public ushort pathID;

		internal PathState m_state = PathState.Created;
		private PathCompleteState m_completeState = PathCompleteState.NotCalculated;
		private string m_errorLog = "";
		private readonly List<object> m_claimed = new List<object>();
		protected Int3 hTarget;

		public bool error { get { return m_completeState == PathCompleteState.Error; } }

		public PathState GetState() { return m_state; }

		public bool IsDone() { return m_completeState != PathCompleteState.NotCalculated; }

		public void Error() { m_completeState = PathCompleteState.Error; }

		public void LogError(string msg)
		{
			// In this stub a message only builds up in the path's error log; the A* Pathfinding
			// Project also writes it to the Unity console unless path logging is turned off.
			m_errorLog += msg;
		}

		#region claims

		public void Claim(object o)
		{
			if (o == null) throw new ArgumentNullException("o");
			foreach (object c in m_claimed)
			{
				if (ReferenceEquals(c, o)) throw new ArgumentException("You have already claimed the path with that object (" + o + "). Are you claiming the path with the same object twice?");
			}
			m_claimed.Add(o);
		}

		public void Release(object o) { Release(o, false); }

		private void Release(object o, bool silent)
		{
			for (int i = 0; i < m_claimed.Count; i++)
			{
				if (ReferenceEquals(m_claimed[i], o))
				{
					m_claimed.RemoveAt(i);
					return;
				}
			}
			if (!silent) Debug.LogError("You are releasing a path which is not claimed at all (most likely it has been pooled already). Are you releasing the path with the same object (" + o + ") twice?");
		}

		#endregion

		#region search costs

		public bool CanTraverse(GraphNode node)
		{
			return node.Walkable && ((enabledTags >> (int)node.Tag) & 1) != 0;
		}

		public uint GetTagPenalty(int tag)
		{
			return tagPenalties == null || tag < 0 || tag >= tagPenalties.Length ? 0u : (uint)Math.Max(0, tagPenalties[tag]);
		}

		public uint GetTraversalCost(GraphNode node)
		{
			return GetTagPenalty((int)node.Tag) + node.Penalty;
		}

		// Estimated cost (mm) from the node to the target.
		public uint CalculateHScore(GraphNode node)
		{
			Int3 d = node.position - hTarget;
			double h;
			switch (heuristic)
			{
				case Heuristic.Manhattan:
					h = (double)Math.Abs((long)d.x) + Math.Abs((long)d.y) + Math.Abs((long)d.z);
					break;
				case Heuristic.DiagonalManhattan:
					{
						double xd = Math.Abs((long)d.x), zd = Math.Abs((long)d.z), yd = Math.Abs((long)d.y);
						double diag = Math.Min(xd, zd), diag2 = Math.Max(xd, zd);
						h = (14 * diag / 10) + (diag2 - diag) + yd;
						break;
					}
				case Heuristic.None:
					return 0u;
				default:
					h = d.magnitude;
					break;
			}
			h *= heuristicScale;
			return h >= uint.MaxValue ? uint.MaxValue : (uint)Math.Round(h);
		}

		#endregion

		#region search (run by AstarPath)

		// Finds the end points; false (after Error) when the search cannot start. Sets hTarget.
		internal abstract bool Prepare(AstarPath astar);

		internal abstract GraphNode StartNode { get; }

		internal abstract GraphNode EndNode { get; }

		internal void Complete(bool ok, string log)
		{
			if (!ok)
			{
				Error();
				LogError(log);
			}
			else m_completeState = PathCompleteState.Complete;
		}

		// The node list and the points along it, from the end node's search state back to the start.
		internal void Trace(PathNode from)
		{
			path.Clear();
			vectorPath.Clear();
			for (PathNode p = from; p != null; p = p.parent) path.Add(p.node);
			path.Reverse();
			foreach (GraphNode n in path) vectorPath.Add((Vector3)n.position);
		}

		internal void Returned()
		{
			m_state = PathState.Returned;
			if (immediateCallback != null) Invoke(immediateCallback);
			if (callback != null) Invoke(callback);
		}

		private void Invoke(OnPathDelegate d)
		{
			try { d(this); }
			catch (Exception e) { Debug.LogException(e); }
		}

		#endregion
	}

	public class ABPath : Path
	{
		public GraphNode startNode;
		public GraphNode endNode;
		public Vector3 originalStartPoint;
		public Vector3 originalEndPoint;
		public Vector3 startPoint;
		public Vector3 endPoint;
		public Int3 startIntPoint;

		public ABPath() { }

		public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
		{
			ABPath p = new ABPath();
			p.Setup(start, end, callback);
			return p;
		}

		protected void Setup(Vector3 start, Vector3 end, OnPathDelegate callbackDelegate)
		{
			callback = callbackDelegate;
			originalStartPoint = startPoint = start;
			originalEndPoint = endPoint = end;
			startIntPoint = (Int3)start;
			hTarget = (Int3)end;
		}

		internal override GraphNode StartNode { get { return startNode; } }

		internal override GraphNode EndNode { get { return endNode; } }

		/// <summary>
		/// Start and end only need a walkable nearest node in this stub; the A* Pathfinding Project
		/// also fails the path when the two nodes lie in different areas, while here such a search
		/// runs on until its open list is empty.
		/// </summary>
		internal override bool Prepare(AstarPath astar)
		{
			NNInfo s = astar.GetNearest(originalStartPoint, nnConstraint);
			if (s.node == null || !s.node.Walkable)
			{
				Error();
				LogError("Couldn't find a close node to the start point");
				return false;
			}
			startNode = s.node;
			startPoint = s.clampedPosition;
			startIntPoint = (Int3)startPoint;
			NNInfo e = astar.GetNearest(originalEndPoint, nnConstraint);
			if (e.node == null || !e.node.Walkable)
			{
				Error();
				LogError("Couldn't find a close node to the end point");
				return false;
			}
			endNode = e.node;
			endPoint = e.clampedPosition;
			hTarget = endNode.position;
			return true;
		}
	}
}
