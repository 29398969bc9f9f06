/*
 * Holds test-button handlers on an object that deactivates and destroys itself as soon as it
 * wakes, so it does not remain in the scene.
 */
using UnityEngine;

namespace Hangar
{
    public class TestButtons : MonoBehaviour
    {
        void Awake()
        {
            Init();
        }

        public void Money()
        {
        }

        public void Crystals()
        {
        }

        public void Case(int index)
        {
        }

		public void Init()
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}

		public void AddExp(int value)
		{
		}

		public void StartTutorialIntro()
		{
		}
    }
}
