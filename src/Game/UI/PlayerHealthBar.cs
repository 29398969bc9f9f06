/*
 * Shows the player's health from a supplied function, read again every frame. The value is used as
 * a 0–1 fraction for the fill, the percent text and the color.
 */
namespace Game.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class PlayerHealthBar : MonoBehaviour
    {
        [SerializeField]
        private Image fillImage;
        [SerializeField]
        private Text percentText;

        [SerializeField]
        private Color fullColor;
        [SerializeField]
        private Color emptyColor;

        private Func<float> getHealth;

        public void Init(Func<float> getHealth)
        {
            this.getHealth = getHealth;
            Refresh();
            this.gameObject.SetActive(true);
        }

        private void Refresh()
        {
            var health = getHealth.Invoke();
            fillImage.fillAmount = health;
            // "P0" formats the fraction as a whole percent, so 0.734 shows as 73 percent.
            percentText.text = health.ToString("P0");
            // The color goes from emptyColor at 0 to fullColor at 1.
            fillImage.color = Color.Lerp(emptyColor, fullColor, health);
        }

        private void Update()
        {
            Refresh();
        }
    }
}
