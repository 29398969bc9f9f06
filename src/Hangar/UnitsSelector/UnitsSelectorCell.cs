/*
 * One cell of the unit selector grid. Init binds a unit, or null for an empty slot, and Refresh
 * draws it. An empty slot shows its placeholder, a black blank icon and a disabled button.
 * Otherwise name, level, progress and icon are drawn wherever those optional parts are assigned,
 * and units below level 1 show a lock in place of level and bar. Select opens the upgrade screen
 * with the bound unit as its argument.
 */
using Default.Utils;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

namespace Hangar.UnitsSelector
{
	public class UnitsSelectorCell : MonoBehaviour
	{
		[SerializeField]
		private Text name = null;
		[SerializeField]
		private LevelField level = null;
		[SerializeField]
		private SlicedProgressBar progressExperience = null;
		[SerializeField]
		private Image icon = null;
        [SerializeField]
        private Button button = null;

        [SerializeField]
		private GameObject selected = null;
		[SerializeField]
		private GameObject lockObject = null;
		[SerializeField]
		private GameObject levelField = null;
		[SerializeField]
		private GameObject bar = null;
        [SerializeField]
        private GameObject notExistObject = null;

        [SerializeField]
        private Text expValue = null;
        [SerializeField]
        private int expSizeMin = 30;
        [SerializeField]
        private int expSizeMax = 35;

        [SerializeField]
        private Image levelUpArrow = null;

        private Units.Unit unit;

		public void Init(Units.Unit unit)
		{
			this.unit = unit;
			Refresh();
		}

		private void Refresh()
		{
			// This runs before the null check, so an empty slot is marked as selected only when
			// the selected unit is itself null.
			if (selected)
			{
				selected.SetActive(Units.SelectedUnit == unit);
			}

			if (unit == null)
			{
				notExistObject.SetActive(true);
				lockObject.SetActive(false);
				levelField.SetActive(false);
				bar.SetActive(false);
				icon.sprite = null;
				icon.color = Color.black;
				button.interactable = false;
				return;
			}
            else
            {
                notExistObject.SetActive(false);
            }

            if (name)
            {
    			name.text = unit.Name;
            }

            if (level)
            {
    			level.Show(unit.Level);
            }
            
            if (progressExperience)
            {
    			// Fraction of experience gathered toward the next level, so 30 of 120 fills 0.25.
    			progressExperience.fillAmount = (float)unit.VacantExperience / unit.ExperienceForNextLevel;
            }

            if (expValue)
            {
                // Upgradable units show a localized upgrade label in the smaller font, with the
                // arrow; other units show progress such as 30/120 in the larger font.
                if (unit.IsAvailable && unit.CanLevelUp)
                {
                    expValue.text = Localizator.s("upgrade").ToUpper();
                    expValue.fontSize = expSizeMin;
                    levelUpArrow.gameObject.SetActive(true);
                }
                else
                {
                    expValue.text = unit.VacantExperience + "/" + unit.ExperienceForNextLevel;
                    expValue.fontSize = expSizeMax;
                    levelUpArrow.gameObject.SetActive(false);
                }
            }

            if (icon)
            {
    			icon.sprite = unit.Info.Icon;
    			icon.color = Color.white;
            }
            
            if (button)
            {
                button.interactable = true;
            }

			// Locking depends only on the level, not on the available flag.
			if (unit.Level < 1)
			{
				lockObject.SetActive(true);
				levelField.SetActive(false);
				bar.SetActive(false);
			}
			else
			{
				lockObject.SetActive(false);
				levelField.SetActive(true);
				bar.SetActive(true);
			}
		}

		public void Select()
		{
			ScreenController.Show<UnitUpgrade.UnitUpgradeScreen>(new object[] { unit });
			SoundManager.PlayClick();
			Amplitude.Instance.logEvent("unit_info_click", new System.Collections.Generic.Dictionary<string, object>() { { "unit", unit.Name } });
		}
	}
}
