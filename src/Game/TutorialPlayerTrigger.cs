/*
 * A trigger volume that reports when the player's unit enters it, and scrolls a texture as a
 * visual cue.
 */
using UnityEngine;
using Game.Unit;

namespace Game
{
    [RequireComponent(typeof(Collider))]
    public class TutorialPlayerTrigger : MonoBehaviour
    {
        [SerializeField] private Renderer uvAnimatedRenderer;
        [SerializeField] private Vector2 uvAnimationSpeed;

        public bool IsTriggered { get; private set; }


        void OnTriggerEnter(Collider other)
        {
            // The entering collider may carry a DestroyableObjectCollider that points to its
            // object.
            DestroyableObject dest = other.GetComponent<DestroyableObject>();
            if (dest == null)
            {
                DestroyableObjectCollider collider = other.GetComponent<DestroyableObjectCollider>();
                if (collider)
                    dest = collider.Object;
            }

            // Any other destroyable object entering sets this back to false; nothing else resets
            // it.
            if (dest)
                IsTriggered = dest.GetComponent<UnitObject>() == GameInfo.PlayerUnit;
        }


        void Update()
        {
            if (uvAnimatedRenderer)
                uvAnimatedRenderer.material.mainTextureOffset += uvAnimationSpeed * Time.deltaTime;
        }


        void OnValidate()
        {
            // Forced on in the editor so the collider raises OnTriggerEnter.
            GetComponent<Collider>().isTrigger = true;
        }
    }
}
