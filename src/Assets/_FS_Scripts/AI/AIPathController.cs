/*
 * Steers an agent along an A* path toward a target point. A request made through StartSearchPath
 * is held as pending until the pathfinder's callback hands the result to SetPath. SetPath resets
 * the previous path and claims the new one. Each Update then moves the waypoint index forward and
 * turns the current segment into a flat steering vector, exposed as targetDirection. ResetPath
 * clears all of this. Callers read targetDirection each frame; this class only computes it and
 * does not move the object.
 */
using Pathfinding;

namespace alrato
{
    [UnityEngine.AddComponentMenu("Demo Works/Path/AI Path Controller")]
    public sealed class AIPathController : Controller
    {
        //===============================================================================
        // Property
        //===============================================================================
        public override int type { get { return 1; } }

        /// <summary>
        /// Sums the lengths between consecutive waypoints from the current index to the last. It
        /// leaves out the gap between the agent and that waypoint. With waypoints 2 and 3 units
        /// apart and the index at 0, the result is 5. At the last waypoint, or with no valid path,
        /// it is 0.
        /// </summary>
        public float remainingDistance
        {
            get
            {
                if (this.isValid)
                {
                    var list = this.m_pPath.vectorPath;

                    if (this.m_pCurrentWaypointIndex >= 0 && this.m_pCurrentWaypointIndex < list.Count)
                    {
                        float length = 0.0f;

                        for (int i = this.m_pCurrentWaypointIndex; i < list.Count; ++i)
                        {
                            if (i < list.Count - 1)
                            {
                                length += UnityEngine.Vector3.Distance(list[i], list[i + 1]);
                            }
                        }

                        return length;
                    }
                }

                return 0.0f;
            }
        }

        public Line currentPathSegment { get { return this.m_pCurrentPathSegment; } }

        public AIPathType activePathType { get { return this.m_pType; } }

        /// <summary>
        /// True while a request is pending. OnPathCompleted and StopSearchPath clear the pending
        /// request.
        /// </summary>
        public bool isSearching { get { return this.m_pNextPath != null; } }

        public bool isValid { get { return this.m_pPath != null && !this.m_pPath.error; } }

        public UnityEngine.Vector3 targetPosition { get { return this.m_pTarget; } }

        public UnityEngine.Vector3 pathTarget { get { return this.m_pPathTarget; } }

        public UnityEngine.Vector3 targetDirection { get { return this.m_pTargetDirection; } }

        //===============================================================================
        // Variable
        //===============================================================================

        // Private
        private Chr m_pChr = null;

        /// <summary>
        /// Compared as a squared distance on the flattened steering vector, and only at the last
        /// waypoint.
        /// </summary>
        private float m_pEndReachedDistance = 0.5f;

        /// <summary>
        /// Compared as a squared distance on the XZ plane, so height differences do not stop a
        /// waypoint from being reached.
        /// </summary>
        private float m_pPickNextWaypointDist = 1.0f;

        private float m_pSegmentYOffset = 1.0f;

        private AIPathType m_pType = AIPathType.None;

        /// <summary>
        /// -1 means there is no path. SetPath sets it to 0.
        /// </summary>
        private int m_pCurrentWaypointIndex = -1;

        private Line m_pCurrentPathSegment = new Line();

        private Pathfinding.ABPath m_pPath = null;

        private Pathfinding.ABPath m_pNextPath = null;

        private UnityEngine.Vector3 m_pLastPosition = UnityEngine.Vector3.zero;

        private UnityEngine.Vector3 m_pTarget = UnityEngine.Vector3.zero;

        private UnityEngine.Vector3 m_pPathTarget = UnityEngine.Vector3.zero;

        private UnityEngine.Vector3 m_pTargetDirection = UnityEngine.Vector3.zero;

        //===============================================================================
        // MonoBehaviour
        //===============================================================================

        protected override void Awake()
        {
            base.Awake();

            this.m_pLastPosition = this.position;

            this.m_pChr = this.GetComponent<Chr>();
        }

        protected override void Start()
        {
            base.Start();
        }

        private void Update()
        {
            // Skips everything, including the m_pLastPosition update, so the jump check below
            // measures from the last frame that was not skipped.
            if (CoreManager.isPaused || this.m_pChr.isDead)
            {
                return;
            }

            if (this.m_pPath != null)
            {
                // A move of more than one unit since the last update is treated as a jump, so a
                // new path is requested from here. The current path keeps steering until the
                // callback replaces it.
                if (UnityEngine.Vector3.Distance(this.m_pLastPosition, this.position) > 1.0f)
                {
                    this.StartSearchPath(this.position, this.m_pTarget);
                }

                var list = this.m_pPath.vectorPath;

                // Keeps the index inside the list before it is used as a subscript below.
                if (this.m_pCurrentWaypointIndex >= list.Count)
                {
                    this.m_pCurrentWaypointIndex = list.Count - 1;

                    this.GetCurrentPathSegment(out this.m_pCurrentPathSegment);
                }

                // Loops so that several waypoints can be passed in one frame when they are close
                // together. It stops at the last one, which the end-reached check below handles.
                while (true)
                {
                    if (this.m_pCurrentWaypointIndex < list.Count - 1 &&
                        Tools.XZSqrMagnitude(list[this.m_pCurrentWaypointIndex], this.position) < this.m_pPickNextWaypointDist * this.m_pPickNextWaypointDist)
                    {
                        ++this.m_pCurrentWaypointIndex;

                        this.GetCurrentPathSegment(out this.m_pCurrentPathSegment);
                    }
                    else
                    {
                        break;
                    }
                }

                // On the first segment there is no previous waypoint, so the agent's own position
                // acts as the segment start.
                var s = CalculateTargetPoint(
                    this.position,
                    this.m_pCurrentWaypointIndex - 1 < 0 ? this.position : list[this.m_pCurrentWaypointIndex - 1],
                    list[this.m_pCurrentWaypointIndex]
                    );

                var dir = s - this.position;
                dir.y = 0.0f;

                var f = dir;

                // Only the final waypoint can end the path. With the default 0.5, it ends once the
                // flattened vector is at most 0.5 long, that is, a squared length of 0.25 or less.
                if (this.m_pCurrentWaypointIndex == list.Count - 1 && f.sqrMagnitude <= this.m_pEndReachedDistance * this.m_pEndReachedDistance)
                {
                    f = UnityEngine.Vector3.zero;

                    this.ResetPath();
                }

                this.m_pTargetDirection = f;
            }
            else
            {
                this.m_pTargetDirection = UnityEngine.Vector3.zero;
            }

            this.m_pLastPosition = this.position;
        }

        //===============================================================================
        // Functions
        //===============================================================================

        // Public

        public bool StartSearchPath(UnityEngine.Transform tr)
        {
            return this.StartSearchPath(tr.position);
        }

        public bool StartSearchPath(UnityEngine.Vector3 target)
        {
            return this.StartSearchPath(this.position, target);
        }

        public void StopSearchPath()
        {
            this.ResetNextPath();
            this.ResetPath();
        }

        /// <summary>
        /// Builds a line from the agent to the waypoint after the current one, with both ends
        /// raised by m_pSegmentYOffset. It returns false and leaves a default Line when there is no
        /// valid path or the index is already at the last waypoint.
        /// </summary>
        public bool GetCurrentPathSegment(out Line line)
        {
            line = new Line();

            var list = this.isValid ? this.m_pPath.vectorPath : null;

            if (this.isValid && this.m_pCurrentWaypointIndex < list.Count - 1)
            {
                line.start = this.position;
                line.start.y += this.m_pSegmentYOffset;
                line.end = list[this.m_pCurrentWaypointIndex + 1];
                line.end.y += this.m_pSegmentYOffset;

                return true;
            }

            return false;
        }

        // Private

        private bool StartSearchPath(UnityEngine.Vector3 start, UnityEngine.Vector3 end)
        {
            // The path is started with the pathfinder's second argument false. If the request
            // reports an error right after starting, the method returns false and leaves the
            // earlier pending request in place.
            var p = Pathfinding.ABPath.Construct(start, end, null);

            p.callback = this.OnPathCompleted;

            AstarPath.StartPath(p, false);

            if (p.error)
            {
                return false;
            }
            else
            {
                // Clears the old pending request's callback so that its late result cannot reach
                // OnPathCompleted.
                this.ResetNextPath();

                this.m_pNextPath = p;

                return true;
            }
        }

        /// <summary>
        /// Releases this object's claim on the path and collapses the target fields onto the
        /// current position. It does not cancel a pending search; StopSearchPath does both.
        /// </summary>
        public void ResetPath()
        {
            if (this.m_pPath != null)
            {
                this.m_pPath.Release(this);
                this.m_pPath = null;
            }

            this.m_pTargetDirection = UnityEngine.Vector3.zero;

            this.m_pCurrentWaypointIndex = -1;

            this.m_pTarget = this.m_pLastPosition = this.m_pPathTarget = this.position;

            this.m_pType = AIPathType.None;

            this.m_pCurrentPathSegment = new Line();
        }

        private void SetPath(Pathfinding.ABPath p)
        {
            this.ResetPath();

            // The claim made here is matched by the Release in ResetPath. That is why SetPath
            // calls ResetPath first, so the previous path is released before it is replaced.
            this.m_pPath = p;

            p.Claim(this);

            this.m_pCurrentWaypointIndex = 0;

            this.m_pLastPosition = this.position;

            // pathTarget is the last point the pathfinder actually reached. m_pTarget keeps the
            // point that was requested, and Update's jump check searches again toward that
            // requested point.
            this.m_pPathTarget = this.m_pPath.vectorPath[this.m_pPath.vectorPath.Count - 1];

            this.m_pTarget = p.originalEndPoint;
            this.m_pType = AIPathType.Path;

            this.GetCurrentPathSegment(out this.m_pCurrentPathSegment);
        }

        private void ResetNextPath()
        {
            if (this.m_pNextPath != null)
            {
                this.m_pNextPath.callback = null;

                this.m_pNextPath = null;
            }
        }

        private void OnPathCompleted(Path p)
        {
            var path = p as Pathfinding.ABPath;

            // Drops results from requests that were superseded by a newer pending one.
            if (this.m_pNextPath != null && this.m_pNextPath != path)
            {
                return;
            }

            this.ResetNextPath();

            if (path.error || !path.IsDone() || path.vectorPath == null || path.vectorPath.Count < 1)
            {
                return;
            }

            // A single-point path gets the start point added in front, so there are at least two
            // waypoints and a segment to follow.
            if (path.vectorPath.Count < 2)
            {
                path.vectorPath.Insert(0, path.originalStartPoint);
            }

            this.SetPath(path);
        }

        /// <summary>
        /// Projects p onto segment a–b at p's height. It then looks ahead along the segment by one
        /// radius minus p's distance from the line, as a fraction of the segment length. Example:
        /// a=(0,0,0), b=(10,0,0), p=(3,0,0.4). The factor is 0.3 and the distance is 0.4, so pr=0.6
        /// and f=0.06+0.3=0.36, which returns (3.6,0,0). At a distance of 1 or more, pr is 0 and
        /// the nearest point on the segment is returned.
        /// </summary>
        public static UnityEngine.Vector3 CalculateTargetPoint(UnityEngine.Vector3 p, UnityEngine.Vector3 a, UnityEngine.Vector3 b)
        {
            a.y = p.y;
            b.y = p.y;

            var segmentLength = (a - b).magnitude;

            // A zero-length segment would make the division below undefined, so the start point is
            // returned instead.
            if (segmentLength == 0.0f)
            {
                return a;
            }

            float factorAlongLine = AstarMath.Clamp01(AstarMath.NearestPointFactor(a, b, p));

            UnityEngine.Vector3 pointAlongLine = (b - a) * factorAlongLine + a;

            float distancePointToLine = (pointAlongLine - p).magnitude;

            var pathRadius = 1.0f;

            float pathSegmentLength = segmentLength;
            float pr = UnityEngine.Mathf.Clamp(pathRadius - distancePointToLine, 0.0f, pathRadius);

            float f = pr / pathSegmentLength;
            f = UnityEngine.Mathf.Clamp(f + factorAlongLine, 0.0f, 1.0f);

            return (b - a) * f + a;
        }
    }
}
