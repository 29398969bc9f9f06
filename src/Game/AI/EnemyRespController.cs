/*
 * Serializable wave data: each wave has a Time and enemy groups, and each group has a count range,
 * a vehicle GameObject and spawn point sets.
 */
using UnityEngine;

namespace Game.AI
{
    public class EnemyRespController : MonoBehaviour
    {
        [System.Serializable]
        public class SurvivalWave
        {
            public EnemyRespCount[] EnemyResp;
            public float Time;
        }
        
        [System.Serializable]
        public class EnemyRespCount
        {
            public int MinCount;
            public int MaxCount;
            public GameObject Vehicles;

            public EnemyRespPoint[] RespPoints;
        }

    }
}
