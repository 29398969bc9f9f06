/*
 * Screen pairing the portrait and info frames for the unit passed as the first show argument;
 * without arguments it redraws the unit from the previous show. Refresh hands the portrait's unit
 * object to the info frame and passes itself as the level-up callback. Hiding returns the preview
 * renderer to the pool.
 */
using Game.Unit;
using Hangar.UnitsSelector;
using PlayerInfo;
using System;
using UnityEngine;
using Dordevel;
using Dordevel.UI;

namespace Hangar.UnitUpgrade
{
	public class UnitUpgradeScreen : AbstractScreen
	{
		[SerializeField]
		private PortraitFrame portraitFrame = null;
		[SerializeField]
		private InfoFrame infoFrame = null;

		private Units.Unit unit;

        private UnitObject unitObject;

        public override void Show(object[] args = null)
        {
            if (args != null && args.Length > 0)
            {
                unit = (Units.Unit)args[0];
            }
            Refresh();
            base.Show(args);
        }
		
		public void Refresh()
		{
			unitObject = portraitFrame.Show(unit, OnSelect);
			infoFrame.Show(unit, unitObject, Refresh);
		}

		public void OnSelect()
		{
            Units.SelectedUnit = unit;
			OnBackPressed();
			OnBackPressed();

			SoundManager.PlayClick();
			Amplitude.Instance.logEvent("unit_select", new System.Collections.Generic.Dictionary<string, object>() { { "unit", unit.Name } });
		}

		public override void Hide(Action onHideCallback)
		{
			base.Hide(onHideCallback);
			portraitFrame.Hide();
		}
	}
}
