/*
 * Shows a kill banner with a name: it fades in, holds for hideDelay, then fades out and
 * deactivates. Show and Hide each kill any running sequence first, so a new kill restarts the
 * banner from its current alpha.
 */
namespace Game.UI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    using Dordevel;

    public class KillMessage : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private Text message;

        [SerializeField]
        private string blank;

        [SerializeField]
        private float showSpeed;
        [SerializeField]
        private float hideSpeed;

        [SerializeField]
        private float hideDelay;

        private bool active;

        private Sequence showSequence;

        public void Show(string name)
        {
            // A null or empty name only hides the banner.
            if (string.IsNullOrEmpty(name))
            {
                Hide();
                return;
            }

            if (showSequence != null)
            {
                showSequence.Kill(false);
            }

            // blank is a format string that takes the result of "you killed".s() as {0} and the
            // name as {1}.
            this.message.text = string.Format(blank, "you killed".s(), name).ToUpper();
            this.gameObject.SetActive(true);

            showSequence = DOTween.Sequence();
            // The fade time scales with the alpha still to gain, the same way as in Hide.
            showSequence.Append(canvasGroup.DOFade(1, (1 - canvasGroup.alpha) * showSpeed));
            showSequence.AppendInterval(hideDelay);
            showSequence.onComplete = Hide;
            // SetUpdate(true) runs the sequence on unscaled time, so it still plays while
            // Time.timeScale is zero.
            showSequence.SetUpdate(true);
        }

        public void Hide()
        {
            if (showSequence != null)
            {
                showSequence.Kill(false);
            }

            showSequence = DOTween.Sequence();
            showSequence.Append(canvasGroup.DOFade(0, canvasGroup.alpha * hideSpeed));
            showSequence.onComplete = () => this.gameObject.SetActive(false);
            showSequence.SetUpdate(true);
        }
    }
}
