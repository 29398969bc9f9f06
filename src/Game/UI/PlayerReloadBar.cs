/*
 * Shows the basic weapon's reload state for a unit as a row of bars, attached under that unit's
 * health bar and refilled from the weapon cooldown every frame.
 */
namespace Game.UI
{
    using Default.Utils;
    using System.Collections.Generic;
    using Unit;
    using UnityEngine;

    public class PlayerReloadBar : MonoBehaviour
    {
        [SerializeField]
        private List<SlicedProgressBar> shootBars;

        private UnitObject target;

        public void Show(UnitObject target, Transform healthBar)
        {
            this.target = target;
            this.transform.SetParent(healthBar);
            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;
            for (int i = 0; i < target.WeaponController.GetComboMax(Weapon.Purpose.Basic); i++)
            {
                shootBars.GetElementOrClone(i);
            }
            Refresh();
            this.gameObject.SetActive(true);
        }

        public void Refresh()
        {
            var cooldown = target.WeaponController.GetCooldown(Weapon.Purpose.Basic);
            for (int i = 0; i < shootBars.Count; i++)
            {
                // The cooldown is spread across the bars one unit each. For example, 1.6 sets the
                // first bar to 1.6, the second to 0.6 and the third to -0.4.
                shootBars[i].fillAmount = cooldown;
                cooldown -= 1;
            }
        }

        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        private void Update()
        {
            Refresh();
        }
    }
}
