/*
 * Holds world-space waypoints for one point set. It draws them in the editor and can snap them
 * down onto colliders below.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.AI
{
    public class EnemyRespPoint : MonoBehaviour
    {
        
        public List<Vector3> Points;
        public Transform LookPoint; 

        private void OnDrawGizmos()
        {
            if(Points==null)return;

            for(int i = 0; i < Points.Count; i++)
            {

                Gizmos.color = new Color(0, 1, 1, 0.3f);

                // A small solid sphere marks each point, and the radius-20 wire sphere outlines
                // the area around it.
                Gizmos.DrawSphere(Points[i],2);
                Gizmos.DrawWireSphere(Points[i],20);
            }
        }

        [ContextMenu("Put WayPoints To Ground")]
        public void GroundWayPoints()
        {
            for(int i = 0; i < Points.Count; i++)
            {
                Vector3 p = Points[i];
                // The ray starts 500 units above and runs 2000 down, so it finds ground up to 1500
                // below the stored point. Layer mask 1 hits only layer 0, and a point with no hit
                // stays where it was.
                p.y += 500;
                RaycastHit rh;
                if (Physics.Raycast(p, Vector3.down, out rh, 2000,1))
                {
                    Points[i] = rh.point;
                }
            }
            
        }

        [ContextMenu("Save WayPoints")]
        public void SaveWayPoints()
        {
            
        }

    }
}
