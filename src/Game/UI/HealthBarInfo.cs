/*
 * Small badge beside a health bar showing an icon and text. HealthBar shows or hides it every
 * frame from the target's AdditionInfo.
 */
namespace Game.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class HealthBarInfo : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text text;

        public void Show(Sprite icon, string text)
        {
            this.icon.sprite = icon;
            // A null sprite hides the icon and leaves only the text.
            this.icon.enabled = icon != null;
            this.text.text = text;
            this.gameObject.SetActive(true);
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
