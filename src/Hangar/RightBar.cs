/*
 * Right-side hangar bar: its buttons open the settings or unit selector screens, each with a click
 * sound and an analytics event. A note marker appears whenever any available unit can level up,
 * and it is recomputed on each Show after the base show runs.
 */
using Game.UI;
using Hangar.UnitsSelector;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

namespace Hangar
{
    public class RightBar : AnimatorHolder
    {
        [SerializeField]
        private GameObject heroesNote = null;

        public override void Show()
        {
            base.Show();
            Refresh();
        }

        public void Refresh()
        {
            // An empty unit list leaves this false and hides the note; the loop stops at the first
            // unit that can level up.
            bool show = false;
            List<PlayerInfo.Units.Unit> units = PlayerInfo.Units.GetAllAvailable();
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].CanLevelUp)
                {
                    show = true;
                    break;
                }
            }
            heroesNote.SetActive(show);
        }

        public void Settings()
        {
            ScreenController.Show<SettingsWindow>();
            SoundManager.PlayClick();
            Amplitude.Instance.logEvent("settings_click");
        }

        public void Heroes()
        {
            ScreenController.Show<UnitsSelectorScreen>();
            SoundManager.PlayClick();
            Amplitude.Instance.logEvent("units_click", new Dictionary<string, object>() { { "from", "bar" } });
        }

        public void Statistic()
        {
        }
    }
}
