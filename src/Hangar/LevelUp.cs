/*
 * Level-up window held as a lazily created singleton. Show first grants pending level rewards. It
 * opens the window only when the player's level differs from the level seen on the previous call,
 * and the first call just records the level. While the light animation plays, Close only skips the
 * animation. Otherwise it hides the window, runs the callback and opens GainRewardPopup for the
 * level's reward.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dordevel;
using Dordevel.UI;
using Data;

namespace Hangar
{
	public class LevelUp : AnimatorHolder
	{
		[SerializeField] private UnityEngine.Transform levelTransform;
		[SerializeField] private Text levelText;
		[SerializeField] private Image levelIcon;
		[SerializeField] private Transform light;

		private static LevelUp instance;
		/// <summary>
		/// Zero until the first Show; compared with the current level to detect a level-up.
		/// </summary>
		private static int lastLevel;
		private System.Action onClose;
		private Sequence showSequence;
		private LevelReward reward;

		private static void Init()
		{
			if (instance != null)
			{
				return;
			}

			instance = FindObjectOfType<LevelUp>();
			if (instance == null)
			{
				// Created from the LevelUp resource and hidden at once, so it starts closed.
				instance = Instantiate(Resources.Load<LevelUp>("LevelUp"));
				((AnimatorHolder)instance).Init();
				instance.InstantHide();
			}
		}

		public static void Show(System.Action onClose)
		{
			Hangar.LevelRewards.LevelRewards.CheckRewards(PlayerInfo.PlayerLevel.Level);

			if (lastLevel == 0 || lastLevel == PlayerInfo.PlayerLevel.Level)
			{
				lastLevel = PlayerInfo.PlayerLevel.Level;
				if (onClose != null)
				{
					onClose();
				}
				return;
			}
			Init();

			instance.ShowWindow(onClose);
		}

		private void ShowWindow(System.Action onClose)
		{
			this.onClose = onClose;

			levelText.text = PlayerInfo.PlayerLevel.Level.ToString();
			levelIcon.sprite = PlayerLevelsList.GetFrame(PlayerInfo.PlayerLevel.Level);

			reward = PlayerLevelsList.GetReward(PlayerInfo.PlayerLevel.Level);

			lastLevel = PlayerInfo.PlayerLevel.Level;

			base.Show();
			SoundManager.Play("level-up-01", false);

			if (showSequence != null)
			{
				showSequence.Kill();
			}
			light.localScale = Vector3.zero;

			// The light waits 0.3 s, grows to 1.1 over 0.3 s, then settles at 1 over 0.1 s;
			// SetUpdate(true) makes it ignore the time scale.
			showSequence = DOTween.Sequence()
								  .AppendInterval(0.3f)
								  .Append(light.DOScale(1.1f, 0.3f))
								  .Append(light.DOScale(1, 0.1f))
								  .OnComplete(() => { light.localScale = Vector3.one; })
								  .SetUpdate(true);
		}

		public void Close()
		{
			if (showSequence != null && showSequence.IsActive() && showSequence.IsPlaying())
			{
				// Completing the sequence runs OnComplete, which sets the light scale to one, and
				// the window stays open.
				showSequence.Kill(true);
				return;
			}

			Hide();

			if (onClose != null)
			{
				onClose();
			}

			if (reward != null)
			{
				ScreenController.Show<GainRewardPopup>(new object[] { reward });
			}
		}
	}
}
