/*
 * Hold-point map. Init caches the point's collider after the base setup. InitScore loads the point
 * score prefab and gives it the overtime, hold and dispute times, the HoldPointController and
 * ShowGameOver.
 */
using UnityEngine;
using Game.UI;
using UnityEngine.UI;

namespace Game
{
    public class MapInfoPoint : MapInfoTwoTeams
    {
        [SerializeField]
        private HoldPointController holdPoint;
        [SerializeField]
        private float overtime = 10;
        [SerializeField]
        private float holdTime = 90;
        [SerializeField]
        private float disputTime = 10;

        private PointScoreCounter scoreCounter;

        private Collider holdPointCollider;
        
        public override void Init()
        {
            // The base setup runs first, and the collider is looked up again on every call.
            base.Init();
            holdPointCollider = holdPoint.GetComponent<Collider>();
        }

        public override void InitScore()
        {
            scoreCounter = Object.Instantiate(Resources.Load<GameObject>("HoldPointScore")).GetComponentInChildren<PointScoreCounter>();
            scoreCounter.Init(overtime, holdTime, disputTime, holdPoint, ShowGameOver);
        }

        /// <summary>
        /// These properties read the score counter, so they need InitScore to have run.
        /// </summary>
        public float[] TeamScore { get { return scoreCounter.TeamScore; } }
        public int PointControlled { get { return scoreCounter.PointControlled; } }
        public int[] TeamsOnPoint { get { return scoreCounter.TeamsOnPoint; } }
        public Collider HoldPoint { get { return holdPointCollider; } }
    }
}
