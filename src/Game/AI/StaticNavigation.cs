/*
 * Picks destination points for bots from waypoint sets placed on the map. NearestPoints scores
 * each waypoint inside a distance band by its distance and by how far its direction strays from
 * the given facing, then sorts the list. GetRound and GetFreePoint walk those ranked lists and
 * return a point the NavMesh reaches in one straight segment. If none qualifies, they return the
 * starting position.
 */
using Default.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Game.AI
{
    public class StaticNavigation : MonoBehaviour
    {
        public EnemyRespPoint RoundBig;
        public EnemyRespPoint RoundSmall;
        public EnemyRespPoint OtherPoints;
        public Transform Center;
        public Transform LeftTop;
        public Transform RightTop;
        public Transform LeftBot;
        public Transform RightBot;

        /// <summary>
        /// Compares the big and small rings index by index. When one ring has fewer candidates, the
        /// longer ring's point at the current index is returned with no path check. For example,
        /// with 3 big candidates and 0 small ones, big[0] comes back at once.
        /// </summary>
        public Vector3 GetRound(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
        {
            var big = NearestPoints(from, RoundBig, minDist, maxDist, forward, recomendedDot);
            var small = NearestPoints(from, RoundSmall, minDist, maxDist, forward, recomendedDot);
            int max = Mathf.Max(big.Count, small.Count);
            for (int i = 0; i < max; i++)
            {
                if (small.Count < max) return big[i].Value;
                if (big.Count < max) return small[i].Value;

                NavMeshHit hit;
                // The start is snapped to the NavMesh within 2 units, using area mask 1. If that
                // fails, this index is skipped.
                if (NavMesh.SamplePosition(from, out hit, 2, 1))
                {
                    NavMeshPath pathSmall = new NavMeshPath();
                    NavMeshPath pathBig = new NavMeshPath();
                    NavMesh.CalculatePath(hit.position, small[i].Value, 1, pathSmall);
                    NavMesh.CalculatePath(hit.position, big[i].Value, 1, pathBig);

                    // Two corners means the path is a single straight segment from start to
                    // target.
                    if (pathSmall.corners.Length == 2)
                    {
                        if (pathBig.corners.Length == 2)
                            return Random.Range(-small[i].Key, big[i].Key) >= 0 ? small[i].Value : big[i].Value;
                        else
                            return small[i].Value;
                    }
                    else if (pathBig.corners.Length == 2) return big[i].Value;
                }
            }

            return from;
        }

        /// <summary>
        /// Uses the same straight-path test as GetRound, but over all three sets merged into one
        /// ranked list, and returns the first candidate that passes.
        /// </summary>
        public Vector3 GetFreePoint(Vector3 from, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
        {
            var arr = NearestPoints(from, new EnemyRespPoint[] { RoundBig, RoundSmall, OtherPoints }, minDist,
                maxDist, forward, recomendedDot);
            
            for (int i = 0; i < arr.Count; i++)
            {
                NavMeshHit hit;
                // The sample always starts from the same position, so if it fails once, no
                // candidate is accepted.
                if (NavMesh.SamplePosition(from, out hit, 2, 1))
                {
                    NavMeshPath path = new NavMeshPath();
                    NavMesh.CalculatePath(hit.position, arr[i].Value, 1, path);

                    if (path.corners.Length == 2) return arr[i].Value;
                }
            }

            return from;
        }

        // тут вернет тебе ближайшие точки от заданной
        // минимальной, максимальной дистанции, cо сторонЫ в которую ты смотришь forward
        // и recomendedDot, что показывает на сколько сильно не соответствует угол взгляда точки и твоего forward
        public List<Default.Utils.ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
        {
            var lst = new List<Default.Utils.ValuePair<float, Vector3>>();

            for (int i = 0; i < waypoints.Points.Count; i++)
            {
                var point = waypoints.Points[i] - from;
                var dot = Vector3.Dot(forward.normalized,point.normalized);
                var dist = point.magnitude;

                // Both bounds are exclusive, so points at exactly minDist or maxDist are dropped.
                if (dist > minDist && dist < maxDist)
                {
                    // The score is dist plus dist * 10 times a penalty. The penalty is
                    // |recomendedDot - dot|, plus 1 if the point lies behind. With recomendedDot 1
                    // and dist 10, a point straight ahead scores 10, one to the side scores 110,
                    // and one straight behind scores 10 + 3 * 100 = 310.
                    lst.Add(new Default.Utils.ValuePair<float, Vector3>
                    (dist + (Mathf.Abs(recomendedDot-dot)+(dot < 0 ? 1 : 0)) * dist * 10, 
                        waypoints.Points[i]));
                }
            }
            // The first pair is passed as the comparer, so the order follows ValuePair's
            // comparison. A list with one entry needs no sort.
            if (lst.Count > 1) lst.Sort(lst[0]);

            return lst;
        }
        
        // тут вернет тебе ближайшие точки от заданной
        // минимальной, максимальной дистанции, cо сторонЫ в которую ты смотришь forward
        // и recomendedDot, что показывает на сколько сильно не соответствует угол взгляда точки и твоего forward
        public List<Default.Utils.ValuePair<float, Vector3>> NearestPoints(Vector3 from, EnemyRespPoint[] waypoints, float minDist, float maxDist, Vector3 forward, float recomendedDot = 1)
        {
            var lst = new List<Default.Utils.ValuePair<float, Vector3>>();
            // Points from every given set are pooled and scored with the same formula as the
            // single-set overload.
            for(int k = 0; k < waypoints.Length; k++)
            {
                for (int i = 0; i < waypoints[k].Points.Count; i++)
                {
                    var point = waypoints[k].Points[i] - from;
                    var dot = Vector3.Dot(forward.normalized,point.normalized);
                    var dist = point.magnitude;

                    if (dist > minDist && dist < maxDist)
                    {
                        lst.Add(new Default.Utils.ValuePair<float, Vector3>
                        (dist + (Mathf.Abs(recomendedDot - dot) + (dot < 0 ? 1 : 0)) * dist * 10,
                            waypoints[k].Points[i]));
                    }
                }
            }

            if (lst.Count > 1) lst.Sort(lst[0]);

            return lst;
        }


    }
}
