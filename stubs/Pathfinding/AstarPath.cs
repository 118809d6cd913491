// Stand-in for the A* Pathfinding Project's AstarPath component (global namespace, 3.x API) and its global delegates
// OnScanDelegate/OnGraphDelegate. AstarPath.active is the last one awoken. StartPath queues a path; on a later frame (after
// Update) the queue runs in order: graph updates are applied through the graphs' IUpdatableGraph, and each path is searched
// for real — the nearest walkable nodes to its end points, then A* through the nodes' own Open — and handed to its callback.
using System;
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public delegate void OnScanDelegate(AstarPath script);

public delegate void OnGraphDelegate(NavGraph graph);

[AddComponentMenu("Pathfinding/Pathfinder")]
public class AstarPath : MonoBehaviour
{
	private const int C_MAX_SEARCH_STEPS = 4000000;

	public static readonly string Version = "3.2 (stand-in)";

	public static AstarPath active;

	public static OnScanDelegate OnAwakeSettings;
	public static OnGraphDelegate OnGraphPreScan;
	public static OnGraphDelegate OnGraphPostScan;
	public static OnPathDelegate OnPathPreSearch;
	public static OnPathDelegate OnPathPostSearch;
	public static OnScanDelegate OnPreScan;
	public static OnScanDelegate OnPostScan;
	public static OnScanDelegate OnLatePostScan;
	public static OnScanDelegate OnGraphsUpdated;

	private sealed class WorkItem
	{
		public Path path;
		public GraphUpdateObject update;
		public int frame;
	}

	private static readonly List<WorkItem> s_queue = new List<WorkItem>();
	private static readonly PathHandler s_handler = new PathHandler();

	public AstarData astarData = new AstarData();
	public float maxNearestNodeDistance = 100f;
	public Heuristic heuristic = Heuristic.Euclidean;
	public float heuristicScale = 1f;
	public bool scanOnStartup = true;

	[NonSerialized] public bool isScanning;

	static AstarPath()
	{
		EngineLoop.onAfterUpdate += RunQueue;
		EngineLoop.onReset += () =>
		{
			s_queue.Clear();
			s_handler.Clear();
			active = null;
		};
	}

	public NavGraph[] graphs
	{
		get { return astarData.graphs; }
		set { astarData.graphs = value; }
	}

	#region life cycle

	private void Awake()
	{
		active = this;
		if (astarData == null) astarData = new AstarData();
		astarData.active = this;
		foreach (NavGraph g in astarData.graphs)
		{
			if (g != null) g.active = this;
		}
		if (OnAwakeSettings != null) OnAwakeSettings(this);
		if (astarData.data != null && astarData.data.Length > 0) astarData.DeserializeGraphs();
		else if (scanOnStartup) Scan();
	}

	private void OnDestroy()
	{
		if (ReferenceEquals(active, this)) active = null;
		if (astarData != null) astarData.ClearGraphs();
	}

	// Runs every graph's ScanInternal (the game's WorldGraph has none: its nodes come from DeserializeGraphs).
	public void Scan()
	{
		isScanning = true;
		if (OnPreScan != null) OnPreScan(this);
		foreach (NavGraph g in astarData.graphs)
		{
			if (g == null) continue;
			if (OnGraphPreScan != null) OnGraphPreScan(g);
			g.ScanInternal(null);
			if (OnGraphPostScan != null) OnGraphPostScan(g);
		}
		isScanning = false;
		if (OnPostScan != null) OnPostScan(this);
		if (OnLatePostScan != null) OnLatePostScan(this);
		if (OnGraphsUpdated != null) OnGraphsUpdated(this);
	}

	public void InitializeNode(GraphNode node) { }

	#endregion

	#region nearest node

	public NNInfo GetNearest(Vector3 position) { return GetNearest(position, NNConstraint.None); }

	public NNInfo GetNearest(Vector3 position, NNConstraint constraint) { return GetNearest(position, constraint, null); }

	// The nearest node over all graphs that suits the constraint (node null when there is none).
	public NNInfo GetNearest(Vector3 position, NNConstraint constraint, GraphNode hint)
	{
		NNInfo best = new NNInfo(null);
		float bestDist = float.PositiveInfinity;
		NavGraph[] gs = astarData.graphs;
		for (int i = 0; i < gs.Length; i++)
		{
			NavGraph g = gs[i];
			if (g == null || (constraint != null && !constraint.SuitableGraph(i, g))) continue;
			NNInfo info = g.GetNearest(position, constraint, hint);
			GraphNode node = constraint == null ? info.node : info.constrainedNode;
			if (node == null) continue;
			Vector3 p = constraint == null ? info.clampedPosition : info.constClampedPosition;
			float d = (p - position).sqrMagnitude;
			if (d < bestDist)
			{
				bestDist = d;
				best = new NNInfo(node);
				best.clampedPosition = p;
			}
		}
		return best;
	}

	#endregion

	#region paths

	// Queues the path; its callback comes on a later frame (at once, with an error, when there are no graphs).
	public static void StartPath(Path p) { StartPath(p, false); }

	public static void StartPath(Path p, bool pushToFront)
	{
		if (p == null) return;
		if (active == null)
		{
			Debug.LogError("There is no AstarPath object in the scene");
			return;
		}
		if (p.GetState() != PathState.Created) throw new Exception("The path has an invalid state. Expected Created found " + p.GetState() + "\nMake sure you are not requesting the same path twice");
		if (active.astarData.graphs == null || active.astarData.graphs.Length == 0)
		{
			Debug.LogError("There are no graphs in the scene");
			p.Error();
			p.LogError("There are no graphs in the scene");
			p.Returned();
			return;
		}
		p.m_state = PathState.PathQueue;
		WorkItem w = new WorkItem { path = p, frame = Time.frameCount };
		if (pushToFront) s_queue.Insert(0, w);
		else s_queue.Add(w);
	}

	private static void RunQueue()
	{
		int frame = Time.frameCount;
		int guard = s_queue.Count;
		while (s_queue.Count > 0 && guard-- > 0)
		{
			WorkItem w = s_queue[0];
			if (w.frame >= frame) break;
			s_queue.RemoveAt(0);
			Run(w);
		}
	}

	private static void Run(WorkItem w)
	{
		AstarPath astar = active;
		if (w.update != null)
		{
			if (astar != null) astar.ApplyUpdate(w.update);
			return;
		}
		Path p = w.path;
		p.m_state = PathState.Processing;
		if (astar == null)
		{
			p.Error();
			p.LogError("There is no AstarPath object in the scene");
		}
		else
		{
			if (OnPathPreSearch != null) OnPathPreSearch(p);
			astar.Search(p);
			if (OnPathPostSearch != null) OnPathPostSearch(p);
		}
		p.m_state = PathState.ReturnQueue;
		p.Returned();
	}

	private void Search(Path p)
	{
		System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
		try
		{
			if (!p.Prepare(this)) return;
			PathHandler handler = s_handler;
			handler.InitializeForPath(p);
			GraphNode start = p.StartNode, end = p.EndNode;
			PathNode current = handler.GetPathNode(start);
			current.node = start;
			current.pathID = handler.PathID;
			current.parent = null;
			current.cost = 0;
			current.G = p.GetTraversalCost(start);
			current.H = p.CalculateHScore(start);
			int steps = 0;
			while (true)
			{
				p.searchedNodes++;
				if (ReferenceEquals(current.node, end))
				{
					p.Trace(current);
					p.Complete(true, null);
					return;
				}
				current.node.Open(p, current, handler);
				if (handler.HeapEmpty())
				{
					p.Complete(false, "No open points, whole area searched");
					return;
				}
				current = handler.PopNode();
				if (++steps > C_MAX_SEARCH_STEPS)
				{
					p.Complete(false, "Searched too many nodes");
					return;
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			p.Complete(false, "Exception while searching: " + e.Message);
		}
		finally
		{
			p.duration = (float)watch.Elapsed.TotalMilliseconds;
		}
	}

	#endregion

	#region graph updates

	// Queued like paths and applied on a later frame, in order with them.
	public void UpdateGraphs(GraphUpdateObject ob)
	{
		if (ob == null) return;
		s_queue.Add(new WorkItem { update = ob, frame = Time.frameCount });
	}

	public void UpdateGraphs(Bounds bounds)
	{
		UpdateGraphs(new GraphUpdateObject(bounds));
	}

	public void UpdateGraphs(Bounds bounds, float t)
	{
		UpdateGraphs(new GraphUpdateObject(bounds));
	}

	public void UpdateGraphs(GraphUpdateObject ob, float t)
	{
		UpdateGraphs(ob);
	}

	// Nothing runs in the background here, so the graphs may be changed at any time.
	public void BlockUntilPathQueueBlocked() { }

	private void ApplyUpdate(GraphUpdateObject ob)
	{
		foreach (NavGraph g in astarData.graphs)
		{
			IUpdatableGraph ug = g as IUpdatableGraph;
			if (ug == null) continue;
			ug.UpdateAreaInit(ob);
			ug.UpdateArea(ob);
		}
		if (OnGraphsUpdated != null) OnGraphsUpdated(this);
	}

	#endregion
}
