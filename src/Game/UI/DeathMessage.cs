/*
 * A fading death banner that names the killer, or says the player died when no name is given.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using DG.Tweening;

namespace Game.UI
{
    public class DeathMessage : MonoBehaviour
    {
        [SerializeField] CanvasGroup canvasGroup = null;
        [SerializeField] Text message = null;
        [SerializeField] string blank = null;

        bool active = false;
        Tween showTween;
        static float showSpeed = 0.7f;

        public void Show(string name)
        {
            // Killing the running tween stops a pending Hide from deactivating the object after
            // this Show.
            if (showTween != null)
                showTween.Kill();

            if (string.IsNullOrEmpty(name))
                message.text = (Localizator.s("you died", SystemLanguage.Unknown)).ToUpper();
            else
                message.text = string.Format(blank, Localizator.s("killed by", SystemLanguage.Unknown), name).ToUpper();

            gameObject.SetActive(true);
            // The fade time scales with how far alpha still has to go: from alpha 0 it takes 0.7
            // s, and from 0.5 it takes 0.35 s.
            showTween = canvasGroup.DOFade(1f, (1f - canvasGroup.alpha) * showSpeed);
        }

        public void Hide()
        {
            if (showTween != null)
                showTween.Kill();

            // Fading out from alpha 1 takes 0.7 s, and the object is deactivated only when the
            // fade completes.
            showTween = canvasGroup.DOFade(0f, canvasGroup.alpha * showSpeed);
            showTween.onComplete = () =>
            {
                gameObject.SetActive(false);
            };
        }
    }
}
