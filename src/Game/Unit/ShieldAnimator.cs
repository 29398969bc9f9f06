/*
 * Animates a shield transform between its rest pose under its parent and a show pose given
 * relative to the hierarchy root, eased with SmoothStep. Awake records the rest pose and hides the
 * shield. Setting IsShowing changes the direction and starts ShowRoutine only when none is
 * running, so a routine already in progress simply reverses. The routine runs until t falls to
 * zero, then deactivates the shield and clears its handle.
 */
using System.Collections;
using UnityEngine;

namespace Game.Unit
{
    public class ShieldAnimator : MonoBehaviour
    {
        [SerializeField] private Transform shield; 
        [SerializeField] private Vector3 showPosition;
        [SerializeField] private Vector3 showRotation;
        [SerializeField] private Vector3 showScale;

        [Range(0.01f, 10)]
        [SerializeField] private float showSpeed = 1;

        private Transform root;
        private Transform parent;

        private Vector3 initialPosition;
        private Quaternion initialRotation;
        private Vector3 initialScale;

        private bool show;
        private Coroutine showRoutine;

        private void Awake()
        {
            root = shield.root;
            parent = shield.parent;

            initialPosition = shield.localPosition;
            initialRotation = shield.localRotation;
            initialScale = shield.localScale;

            shield.gameObject.SetActive(false);
        }

        /// <summary>
        /// Toggling IsShowing while the routine runs only changes the direction of t. The shield's
        /// active state and its colliders keep the values set when the routine started.
        /// </summary>
        public bool IsShowing
        {
            get 
            { 
                return show; 
            }
            set 
            { 
                show = value;
                if (showRoutine == null)
                    showRoutine = StartCoroutine(ShowRoutine());
            }
        }

        IEnumerator ShowRoutine()
        {
            // Active state and collider enablement come from show only here, once per routine run.
            shield.gameObject.SetActive(show);

            var colliders = GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
                colliders[i].enabled = show;

            float t = 0;

            do
            {
                // Showing caps t at 1 and holds the pose there. Hiding subtracts with no floor, so
                // t going below zero ends the loop. With showSpeed 2 and deltaTime 0.02, t moves
                // 0.04 per frame, so a full transition takes 25 frames.
                if (show)
                    t = Mathf.Min(1, t + Time.deltaTime * showSpeed);
                else
                    t -= Time.deltaTime * showSpeed;

                var smoothT = Mathf.SmoothStep(0, 1, t);

                // Both endpoints are recomputed from the live parent and root every frame, so the
                // shield follows a moving unit. Position and rotation are set in world space,
                // scale in local space.
                shield.position = Vector3.Lerp(parent.TransformPoint(initialPosition), root.TransformPoint(showPosition), smoothT);
                shield.rotation = Quaternion.Lerp(parent.rotation * initialRotation, root.rotation * Quaternion.Euler(showRotation), smoothT);
                shield.localScale = Vector3.Lerp(initialScale, showScale, smoothT);

                yield return null;
            }
            while(t > 0);

            shield.gameObject.SetActive(false);
            showRoutine = null;
        }


    }
}
