/*
 * Crystal-mode map. InitScore loads the crystal score prefab and hands it the win delay, the
 * spawner and ShowGameOver. The properties expose the spawner's crystals and the counter's
 * per-unit and per-team scores.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.UI;

namespace Game
{
    public class MapInfoCrystals : MapInfoTwoTeams
    {
        [SerializeField]
        private CrystalSpawner crystalSpawner;

        [SerializeField]
        private float winDelay = 15;

        private CrystalScoreCounter scoreCounter;

        public override void InitScore()
        {
            scoreCounter = Object.Instantiate(Resources.Load<GameObject>("CrystalsScore")).GetComponentInChildren<CrystalScoreCounter>();
            scoreCounter.Init(winDelay, crystalSpawner, ShowGameOver);
        }

        public List<CollectableObject> Crystals { get { return crystalSpawner.Crystals; } }
        /// <summary>
        /// These properties read scoreCounter, so they are usable only after InitScore has run.
        /// </summary>
        public Dictionary<DestroyableObject, int> UnitsWithCrystals { get { return scoreCounter.UnitCrystals; } }
        public int[] TeamScore { get { return scoreCounter.TeamScore; } }
        public Vector3 CrystalSpawnerPosition { get { return crystalSpawner.transform.position; } }
    }
}
