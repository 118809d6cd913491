/*
 * Static helpers for character melee, perception, movement, throwing and placement, built on Unity
 * physics queries (line casts, ray casts, sphere casts, sphere overlaps). Melee and target search
 * first collect candidates with a sphere that encloses the attack or view cone, then test each
 * candidate exactly: CanMeleeHit for melee, and CheckVisibility (which in turn consults IsHidden)
 * for targets. Throw and place checks clamp the destination to a range, then test the path against
 * the given layers and return the adjusted trajectory or position. The methods share no state and
 * read only the passed actors and physics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace alrato
{
    public static class ChrTools
    {
        public static bool CanMeleeHit(Chr actor, Vector3 actorPivot, Entity target, int obstacleLayers, out HitObject<Entity> hitObject)
        {
            // hitObject is assigned before the early return so the out parameter is set when the
            // obstacle test fails.
            hitObject = new HitObject<Entity>();

            // tCenter is the point on the target's bounds nearest the actor center, and pivotPos
            // is the point on the actor's bounds nearest tCenter, so the line between them spans
            // the gap between the two boxes.
            Vector3 tCenter = target.collider.ClosestPointOnBounds(actor.center);
            Vector3 pivotPos = actor.collider.ClosestPointOnBounds(tCenter);

            RaycastHit hit;
            if (Physics.Linecast(tCenter, pivotPos, out hit, obstacleLayers))
                return false;

            // The smallest of three distances is used, so a target is in range if the
            // bounds-to-bounds, bounds-to-pivot or center-to-pivot distance is short enough.
            var dist = Mathf.Min(Mathf.Min(Vector3.Distance(tCenter, pivotPos), Vector3.Distance(tCenter, actorPivot)), 
                                                                                 Vector3.Distance(target.center, actorPivot));
            // Both ratios reach 1 at the edge: a 90 degree attack angle gives 45, so a target 30
            // degrees off facing scores 0.67, and distance 1.5 with meleeHitRange 2 scores 0.75.
            var angle = Vector3.Angle(actor.faceDirectionForward, tCenter - pivotPos)/(actor.chrData.meleeAttackAngle/2);
            var range = dist / actor.chrData.meleeHitRange;

            hitObject.obj = target;
            // factor is filled even when the test fails, so callers must check the return value;
            // here (0.67 + 0.75) / 2 ≈ 0.71.
            hitObject.factor = (angle + range) * 0.5f;
            hitObject.hitPoint = target.collider.ClosestPointOnBounds(actorPivot);

            return angle <= 1 && range <= 1;
        }

        public static List<HitObject<Entity>> GetMeleeHits(Chr actor, Vector3 actorPivot, int layer, int obstacleLayers)
        {
            var pos = actor.center;
            var halfMeleeAngle = actor.chrData.meleeAttackAngle/2;
            
            // maxDist is the chord between the two cone edges at meleeAttackRange, the base of an
            // isosceles triangle; 90 degrees and range 2 give 2·2·sin 45° ≈ 2.83.
            var maxDist = Vector3.Distance(pos + Quaternion.Euler(0, halfMeleeAngle, 0)*actor.faceDirectionForward*actor.chrData.meleeAttackRange, 
                                            pos + Quaternion.Euler(0, -halfMeleeAngle, 0)*actor.faceDirectionForward*actor.chrData.meleeAttackRange);
            var circleRadius = Tools.CircleRadiusIsoTriangle(actor.chrData.meleeAttackRange, maxDist);

            // The sphere center lies one radius ahead of the actor, so the sphere passes through
            // the actor center; this is only a coarse filter, and CanMeleeHit makes the exact test
            // with meleeHitRange.
            var colliders = Physics.OverlapSphere(pos + actor.faceDirectionForward*circleRadius, circleRadius, layer);

            var hits = new List<HitObject<Entity>>(colliders.Length);
            for (int i = 0; i < colliders.Length; i++)
            {
                var e = colliders[i].GetComponent<Entity>();
                // Colliders without an Entity give null and are dropped by the check below.
                if (e == actor) continue;
                HitObject<Entity> hObject;
                if (e != null && e.canHit && CanMeleeHit(actor, actorPivot, e, obstacleLayers, out hObject))
                {
                    hits.Add(hObject);
                }
            }
            // The order comes from HitObject's own comparison.
            hits.Sort();
            return hits;
        }

        public static void GetRandomMovePosition(AI actor, float distance, out Vector3 pos, out Vector3 dir)
        {
            RaycastHit hit;
            // The facing is rotated about the vertical axis by the angle from
            // Tools.RandomSignRange(0, 180).
            dir = Quaternion.Euler(0, Tools.RandomSignRange(0, 180), 0) * actor.faceDirectionForward;
            
            if (Physics.Raycast(actor.center, dir, out hit, distance, Consts.LM_AI_VISIBLE_OBSTACLES))
            {
                // When a visible obstacle is hit, the point is backed off half a unit along dir so
                // it does not sit in the obstacle.
                pos = hit.point - dir * 0.5f;
            }
            else
            {
                pos = actor.center + dir * distance;
            }

            // The point is then snapped to a floor within distance below; with no floor it keeps
            // center height.
            if (Physics.Raycast(pos, Vector3.down, out hit, distance, Consts.LM_FLOOR))
            {
                pos = hit.point;
            }
        }

        public static Chr GetBestVisible(Chr actor, Vector3 dir, float range, float nearRange, float angle, int targetLayers, int obstacleLayers)
        {
            var pos = actor.center;

            var halfAngle = angle/2;
            var maxDist = Vector3.Distance(pos + Quaternion.Euler(0, halfAngle, 0)*dir*range,
                                            pos + Quaternion.Euler(0, -halfAngle, 0)*dir*range);
            var circleRadius = Tools.CircleRadiusIsoTriangle(range, maxDist);
            var circleCenter = pos + dir * circleRadius;

            // The HashSet makes a collider found by both spheres get tested only once.
            var colliders = new HashSet<Collider>(Physics.OverlapSphere(circleCenter,
                                                        circleRadius, targetLayers));

            var nearColliders = Physics.OverlapSphere(pos, nearRange, targetLayers);
            for (int i = 0; i < nearColliders.Length; i++)
            {
                colliders.Add(nearColliders[i]);
            }

            Chr target = null;
            Chr e;
            // Starting above range lets the first visible in-range candidate qualify.
            var minDist = range + 1;
            float dist;
            foreach (var c in colliders)
            {
                e = c.GetComponent<Chr>();
                if (e == actor || e == null || e.isDead) continue;
                dist = Vector3.Distance(pos, e.center);
                // Any candidate within nearRange is taken whether or not it is closer, so among
                // several near ones the last visible in set iteration order wins; cone candidates
                // are filtered by distance only, not by angle.
                if (dist <= nearRange || (dist <= range && (target == null || dist < minDist)))
                {
                    if (CheckVisibility(actor, e, obstacleLayers))
                    {
                        minDist = dist;
                        target = e;
                    }
                }
            }
            return target;
        }

        public static bool IsHidden(Chr actor, Chr target, int visibleObstacles)
        {
            // The result depends only on whether the target implements IHidable and reports
            // isHidden.
            var hidable = target as IHidable;
            if (hidable != null && hidable.isHidden)
            {
                return true;
            }
            return false;
        }

        public static bool CheckVisibility(Chr actor, Chr target, int obstacles)
        {
            if (actor == null || target == null) return false;
            // Targets beyond visionDistance, measured center to center, fail without any casting.
            if (Vector3.Distance(actor.center, target.center) > actor.visionDistance)
                return false;
            
            var bActor = actor.bounds;
            var bTarget = target.bounds;
            var posTarget = target.center;
            
            var posActor = actor.center;

            var forw = (posTarget - posActor).normalized;
            // right is the lateral axis for the sample offsets.
            var right = Consts.Q_RIGHT*forw;
            RaycastHit hit;

            // This gives a 5×5 grid: ra from 0 to 4 gives lateral multipliers 2 to -2, so with a
            // bounds z-size of 1 (step 0.2) the shifts run from 0.4 to -0.4; h raises both
            // endpoints toward 2/5 of each height.
            int steps = 5;
            float stepActor = bActor.size.z / steps;
            float stepTarget = bTarget.size.z / steps;
            float stepHeight = bTarget.size.y / 2 / steps;
            
            for (var ra = 0; ra < steps; ra++)
            {
                for (var h = 0; h < steps; h++)
                {
                    var posAll = posActor + new Vector3(0, h*bActor.size.y/2/steps, 0);

                    var shift = right*((2f - ra)*stepActor);
                    posAll += shift;

                    var pos = posTarget + new Vector3(0, h*stepHeight, 0);
                    pos += right*((2f - ra)*stepTarget);

                    if (!Physics.Linecast(posAll, pos, out hit, obstacles))
                    {
                        // The first clear line ends the search; if all 25 lines are blocked, the
                        // result is false.
                        return !IsHidden(actor, target, obstacles);
                    }
                }
            }
            return false;
        }

        //Проверяет заблокированы проходы или нет (закрыты двери)
        public static BaseEntity GetMovementObstacle(Chr actor, Line path)
        {
            RaycastHit hit;
            // Only the first hit of the 0.1-radius cast counts, so a closed door behind another
            // obstacle is not returned.
            if (Physics.SphereCast(path.start, 0.1f, 
                                   path.end - path.start, out hit, path.distance, Consts.LM_AI_MOVEMENT_OBSTACLES))
            {
                var sceneObj = hit.collider.GetComponent<BaseEntity>();
                if (sceneObj != null && sceneObj.type == Kind.BASE_ENTITY && sceneObj.subType == Kind.DOOR) 
                {
                    var door = sceneObj as Door;
                    if (!door.isOpened)
                    {
                        return sceneObj;
                    }
                }
            }
            return null;
        }

        public static bool CanThrow(Chr actor, Vector3 sourcePos, Vector3 destPos, int obstacleLayer, out Vector3[] trajectory)
        {
            trajectory = null;
            var fullVect = destPos - sourcePos;
            var dist = fullVect.magnitude;
            // Targets farther than throwRange are pulled back to throwRange along the same
            // direction; targets closer than 1 unit are pushed out to 1 unit.
            if (dist > actor.chrInfo.throwRange)
            {
                destPos = sourcePos + fullVect.normalized*actor.chrInfo.throwRange;
            }
            else if (dist < 1)
            {
                destPos = sourcePos + fullVect.normalized;
            }

            // There are about two segments per unit plus one: 3.2 units gives round(6.4) + 1 = 7.
            var segmentsCount = Mathf.RoundToInt(Vector3.Distance(sourcePos, destPos) * 2f) + 1;
            var traj = Trajectory.GetTrajectory(fullVect, sourcePos, destPos, segmentsCount, 55f);
            if (traj == null)
                return false;

            var trajCount = traj.Length;
            RaycastHit hit;
            for (int i = 0; i < traj.Length - 1; i++)
            {
                // At the first blocked segment, its end point becomes the hit point and the count
                // i + 2 keeps points 0 through i + 1.
                if (Physics.Linecast(traj[i], traj[i + 1], out hit, obstacleLayer))
                {
                    traj[i + 1] = hit.point;
                    trajCount = i + 2;
                    break;
                }
            }

            trajectory = new Vector3[trajCount];
            for (int i = 0; i < trajCount; i++)
            {
                trajectory[i] = traj[i];
            }

            return true;
        }

        public static bool CanPlace(Chr actor, Entity actionActor, 
                                    Vector3 worldPos, int floorLayer, int obstacleLayer,
                                    out Vector3 newActionActorPos)
        {
            bool can = false;
            var normPos = worldPos;
            normPos.y = actor.position.y;

            var dirVect = normPos - actor.position;
            var magnitude = dirVect.magnitude;

            // The horizontal reach is capped at 3 units from the actor.
            if (magnitude > 3f)
            {
                normPos = actor.position + dirVect.normalized*3f;
            }

            normPos.y = actor.position.y;

            RaycastHit hit;
            // The cast runs from 1 unit above to 2 units below the point to find the floor.
            if (Physics.Linecast(normPos + Vector3.up, normPos + Vector3.down*1f*2, out hit, floorLayer))
            {
                normPos = hit.point;
                if (Vector3.Angle(Vector3.up, hit.normal) <= 20f)
                {
                    // This is the absolute height difference; the spot needs a slope of at most 20
                    // degrees and must be within 1 unit of the actor's feet.
                    var delta = Mathf.Max(hit.point.y, actor.position.y) - Mathf.Min(hit.point.y, actor.position.y);
                    if (delta <= 1f)
                    {
                        can = true;
                    }
                }
            }

            if (can)
            {
                var tarBounds = actionActor.bounds;
                float maxSize = Mathf.Max(Mathf.Max(tarBounds.size.x, tarBounds.size.z), tarBounds.size.y)/2;

                Vector3 vOffset;
                // Eight lines from actor to spot, at heights 0.15 + i·height/8, must all be clear
                // of floor and obstacle layers.
                var step = actor.bounds.size.y/8;
                for (int i = 0; i < 8; i++)
                {
                    vOffset = new Vector3(0, 0.15f + (i*step), 0);
                    if (Physics.Linecast(actor.position + vOffset, normPos + vOffset, out hit, floorLayer | obstacleLayer))
                    {
                        can = false;
                        break;
                    }
                }
                // The sphere's radius is half of actionActor's largest dimension, and it sits on
                // normPos; hits are compared against actionActor's current bounds.
                var hits = Physics.OverlapSphere(normPos + Vector3.up*maxSize, maxSize, obstacleLayer);
                for (int i = 0; i < hits.Length; i++)
                {
                    if (hits[i].bounds.Intersects(tarBounds))
                    {
                        can = false;
                        break;
                    }
                }
            }
            // normPos is returned even when placement fails.
            newActionActorPos = normPos;
            return can;
        }

        public static BaseObject GetObjectOnTheLine(Chr actor, Line line, int obstacleLayer)
        {
            return null;
        }
    }
}
