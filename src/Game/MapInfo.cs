/*
 * Base for a map's setup. Init activates the respawn-point and navigation objects, collects and
 * initialises every CollectablePlace under collectableParent, and caches the bush colliders; it
 * runs only once. Subclasses supply the scoring through InitScore and the respawn points per team
 * through GetRespPoints. They can also open the shared game-over window through ShowGameOver.
 */
using UnityEngine;

using Game.AI;
using Game.Unit;
using UnityEngine.AI;
using Game.UI;

namespace Game
{
    public abstract class MapInfo : MonoBehaviour
    {
        [SerializeField]
        protected Transform respPointsParent;
        [SerializeField]
        private StaticNavigation navigation;
        [SerializeField]
        private Transform collectableParent;
        [SerializeField]
        private Transform center;
        [SerializeField]
        private Transform bushesParent;

        public StaticNavigation Navigation
        {
            get
            {
                return navigation;
            }
        }

        /// <summary>
        /// Set at the end of Init; subclasses read it to skip their own setup on repeat calls.
        /// </summary>
        protected bool initialized;

        private CollectablePlace[] collectablePlaces;

        private GameOverWindow gameOverWindow;

        private Collider[] bushes;

        public Collider[] Bushes
        {
            get
            {
                return bushes;
            }
        }

        public Vector3 Center
        {
            get
            {
                return center.position;
            }
        }

        public CollectablePlace[] CollectablePlaces
        {
            get { return collectablePlaces; }
        }

        public virtual void Init()
        {
            if (initialized) return;

            respPointsParent.gameObject.SetActive(true);
            if (navigation) navigation.gameObject.SetActive(true);

            collectablePlaces = collectableParent.GetComponentsInChildren<CollectablePlace>();

            for (int i = 0; i < collectablePlaces.Length; ++i)
            {
                collectablePlaces[i].Init();
            }

            // GetComponentsInChildren also returns a collider on bushesParent itself, and by
            // default it skips inactive children.
            bushes = bushesParent.GetComponentsInChildren<Collider>();

            initialized = true;
        }

        protected void ShowGameOver(bool win)
        {
            // The window is loaded from Resources on first use and reused after that.
            if (gameOverWindow == null)
            {
                gameOverWindow = Object.Instantiate(Resources.Load<GameObject>("GameOverTwoTeams")).GetComponentInChildren<GameOverWindow>();
            }

            gameOverWindow.Show(win);
        }

        public abstract void InitScore();

        public abstract Transform[] GetRespPoints(int team);
    }
}
