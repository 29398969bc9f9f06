/*
 * Upgrade panel for one unit. Show fills name, class, description, current-to-next values for
 * health and the three weapon slots, experience progress and the upgrade price, and keeps the unit
 * and a level-up callback. Upgrade checks that the unit can level up and that the player has the
 * funds, charges the price, levels the unit and invokes the callback, which the upgrade screen
 * uses to redraw this panel.
 */
using Default.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using static PlayerInfo.Units;

namespace Hangar.UnitUpgrade
{
	public class InfoFrame : MonoBehaviour
	{
		[SerializeField]
		private Text name = null;
		[SerializeField]
		private Text type = null;
		[SerializeField]
		private Text description = null;
		[SerializeField]
		private AbilityInfo health = null;
		[SerializeField]
		private AbilityInfo attack = null;
		[SerializeField]
		private AbilityInfo ability = null;
		[SerializeField]
		private AbilityInfo ult = null;
		[SerializeField]
		private SlicedProgressBar expProgress = null;
		[SerializeField]
		private Text expValue = null;
		[SerializeField]
		private UnitsSelector.LevelField level = null;
		[SerializeField]
		private Button upgradeButton = null;

		[SerializeField]
		private string valueFormat;

		[SerializeField]
		private PriceElement upgradePrice = null;
		[SerializeField]
		private CanvasGroup upgradeInfo;

		private Unit unit;

		private Action onUnitLevelUp;

		public void Show(Unit unit, Game.Unit.UnitObject unitObject, Action onUnitLevelUp)
		{
			this.unit = unit;
			this.onUnitLevelUp = onUnitLevelUp;
			Data.UnitsInfo.Unit unitInfo = Data.UnitsInfo.GetUnit(unit.Name);

            name.text = Localizator.s(unitInfo.Name).ToUpper();
            type.text = Localizator.s(unitInfo.ClassName);
            description.text = Localizator.s(unitInfo.Description);
            
            // Level 0 units are displayed as level 1, so level 0 shows values for levels 1 and 2,
            // and level 3 shows values for 3 and 4.
            int left = Mathf.Max(unit.Level, 1);
            health.Show(Localizator.s("health"), unitInfo.GetHealth(left).ToString("F0") + ColorText(" > " + unitInfo.GetHealth(left + 1).ToString("F0")), null, null, null);

            // Absolute values are shown, so a primary value of -12 reads as 12; the next-level
            // figure comes from the same weapon at left + 1.
            attack.Show(Localizator.s("weapon") + ':', Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Basic].GetPrimaryValue(left)).ToString(valueFormat) + ColorText(" > " + Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Basic].GetPrimaryValue(left + 1)).ToString(valueFormat)), unitObject.WeaponController.Weapons[Weapon.Purpose.Basic].Icon, Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Basic].Name), Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Basic].Description));
            ability.Show(Localizator.s("ability") + ':', Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Ability].GetPrimaryValue(left)).ToString(valueFormat) + ColorText(" > " + Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Ability].GetPrimaryValue(left + 1)).ToString(valueFormat)), unitObject.WeaponController.Weapons[Weapon.Purpose.Ability].Icon, Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Ability].Name), Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Ability].Description));
            ult.Show(Localizator.s("super_ability") + ':', Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Ultimate].GetPrimaryValue(left)).ToString(valueFormat) + ColorText(" > " + Mathf.Abs(unitObject.WeaponController.Weapons[Weapon.Purpose.Ultimate].GetPrimaryValue(left + 1)).ToString(valueFormat)), unitObject.WeaponController.Weapons[Weapon.Purpose.Ultimate].Icon, Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Ultimate].Name), Localizator.s(unitObject.WeaponController.Weapons[Weapon.Purpose.Ultimate].Description));

            // Fraction of experience gathered toward the next level, so 30 of 120 fills 0.25.
            expProgress.fillAmount = (float)unit.VacantExperience / unit.ExperienceForNextLevel;
            level.Show(left);
			expValue.text = unit.VacantExperience + "/" + unit.ExperienceForNextLevel;

			// The button needs the unit to be both available and able to level up, while the
			// dimming depends only on whether it can level up.
			upgradeButton.interactable = unit.IsAvailable && unit.CanLevelUp;
			upgradeInfo.alpha = unit.CanLevelUp ? 1.0f : 0.5f;

			// Local function used by the lines above; it wraps the next-level part of each value
			// in a rich-text color tag.
			string ColorText(string text)
			{
				return "<color=#FF210D>" + text + "</color>";
			}

			upgradePrice.Show(Data.UnitsInfo.GetLevel(left).Price);
		}

		public void Upgrade()
		{
			if (!unit.CanLevelUp)
			{
				return;
			}

			// When funds are short, the only results are a click sound and a popup naming the
			// missing currency; nothing is charged.
			if (!PlayerInfo.Money.Check(Data.UnitsInfo.GetLevel(unit.Level).Price))
			{
				SoundManager.PlayClick();
				NotePopup.Show(upgradeButton.transform.position, new Vector3(-50, 100f, 0), NotePopup.Allow.RightTop, Localizator.s(Data.UnitsInfo.GetLevel(unit.Level).Price.Type == PlayerInfo.Money.Param.Money ? "no_money" : "no_crystal"));

				return;
			}

			// The price is charged as a negative addition, then the unit levels, then the callback
			// runs, so a redraw inside the callback sees the new level.
			PlayerInfo.Money.Add(-Data.UnitsInfo.GetLevel(unit.Level).Price);
			unit.LevelUp();
			onUnitLevelUp?.Invoke();
			Amplitude.Instance.logEvent("unit_upgrade", new System.Collections.Generic.Dictionary<string, object>() { { "unit", unit.Name }, { "level", unit.Level - 1 } });
			SoundManager.Play("level-up-01");
		}
	}
}
