/*
 * Show activates the marker, places it at once and scales it up with DOTween. Hide scales it down
 * and then calls InstantHide, which deactivates it and drops the target. While a target is set,
 * LateUpdate moves the marker onto it each frame and applies the yaw from the Init callback.
 */
namespace Game.UI
{
    using System;
    using DG.Tweening;
    using UnityEngine;

    /// <summary>
    /// Lock-on marker that stands under a unit in the world and follows it; the Init callback gives
    /// the marker's turn in degrees.
    /// </summary>
    public class TargetLocker3D : MonoBehaviour
    {
        [SerializeField]
        private float showTime = 0.2f;

        private Func<float> angle;
        private DestroyableObject target;
        private Tween showTween;

        public void Init(Func<float> angle)
        {
            this.angle = angle;
        }

        public void Show(DestroyableObject target)
        {
            this.target = target;
            // Killing a pending hide tween keeps its InstantHide callback from switching the
            // marker off after this Show.
            if (showTween != null) showTween.Kill();
            gameObject.SetActive(true);
            // Calling LateUpdate now puts the marker on the target before it is first drawn,
            // instead of where it was last left.
            LateUpdate();
            showTween = transform.DOScale(1, showTime);
        }

        public void Hide()
        {
            if (showTween != null) showTween.Kill();
            // The hide tween ends by calling InstantHide.
            showTween = transform.DOScale(0, showTime);
            showTween.onComplete = InstantHide;
        }

        public void InstantHide()
        {
            if (showTween != null) showTween.Kill();
            target = null;
            transform.localScale = Vector3.zero;
            gameObject.SetActive(false);
        }

        private void LateUpdate()
        {
            if (target == null) return;
            transform.position = target.transform.position;
            // Without an angle callback the marker keeps zero yaw.
            transform.rotation = Quaternion.Euler(0, angle == null ? 0 : angle(), 0);
        }
    }
}
