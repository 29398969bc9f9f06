/*
 * Reads respawn points from a two-level hierarchy. Each child of respPointsParent is one team, in
 * child order, and that child's own children are the team's points.
 */
using UnityEngine;

namespace Game
{
    public abstract class MapInfoTwoTeams : MapInfo
    {
        private Transform[][] respPoints;

        public override void Init()
        {
            // The table is built before base.Init, so the first call fills it and later calls skip
            // both steps.
            if (!initialized)
            {
                respPoints = new Transform[respPointsParent.childCount][];
                for (int i = 0; i < respPoints.Length; ++i)
                {
                    var t = respPointsParent.GetChild(i);
                    respPoints[i] = new Transform[t.childCount];
                    for (int j=0; j<respPoints[i].Length; ++j)
                    {
                        respPoints[i][j] = t.GetChild(j);
                    }
                }
            }

            base.Init();
        }

        public override Transform[] GetRespPoints(int team)
        {
            // Example: with two team groups, a team of 2 or -1 returns null.
            if (team < 0 || team >= respPoints.Length)
            {
                return null;
            }
            return respPoints[team];
        }
    }
}
