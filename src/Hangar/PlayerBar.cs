/*
 * Fills the hangar's player panel with level, nickname, experience and a frame sprite for the
 * level, all read from the static player-level and statistics state. Both show paths refresh
 * first, so the panel never opens with values left over from an earlier show. A click on the bar
 * opens the level rewards screen.
 */
using DG.Tweening;
using Default.Utils;
using Hangar.LevelRewards;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

namespace Hangar
{
    public class PlayerBar : AnimatorHolder
    {
        [SerializeField]
        private Text levelText = null;
        [SerializeField]
        private Text nickname = null;
        [SerializeField]
        private Text experienceText = null;
        [SerializeField]
        private SlicedProgressBar experienceBar = null;
        [SerializeField]
        private Image levelFrame = null;

        private void Refresh()
        {
            levelText.text = PlayerInfo.PlayerLevel.Level.ToString();
            // Names longer than 11 characters are cut to their first 11, so a 14-character name
            // loses its last 3.
            nickname.text = PlayerInfo.PlayerStatistics.Name.Length > 11 ? PlayerInfo.PlayerStatistics.Name.Substring(0, 11) : PlayerInfo.PlayerStatistics.Name;
            experienceText.text = PlayerInfo.PlayerLevel.CurrentExp.ToString();
            experienceBar.fillAmount = PlayerInfo.PlayerLevel.ExpAmountToLevelUp;
            levelFrame.sprite = Data.PlayerLevelsList.GetFrame(PlayerInfo.PlayerLevel.Level);
        }

        public override void Show()
        {
            Refresh();
            base.Show();
        }
        public override void InstantShow()
        {
            Refresh();
            base.InstantShow();
        }

        public void ShowRewards()
        {
            ScreenController.Show<LevelRewards.LevelRewards>();
            SoundManager.PlayClick();

            Amplitude.Instance.logEvent("playerbar_click");
        }

        public override void Init()
        {
            // Player level state is initialized before the base holder's own initialization.
            PlayerInfo.PlayerLevel.Init();
            base.Init();
        }
    }
}
