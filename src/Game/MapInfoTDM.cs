/*
 * Team deathmatch map. InitScore loads the two-team score prefab and starts its counter with
 * roundTime (150 by default) and ShowGameOver.
 */
using UnityEngine;
using Game.UI;

namespace Game
{
    public class MapInfoTDM : MapInfoTwoTeams
    {
        [SerializeField]
        private float roundTime = 150;

        public override void InitScore()
        {
            var counter = Object.Instantiate(Resources.Load<GameObject>("TwoTeamsScore")).GetComponentInChildren<ScoreCounter>();
            counter.Init(roundTime, ShowGameOver);
        }
    }
}
