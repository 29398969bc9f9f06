/*
 * Shows one level reward in the field for its type with a pop-in animation. A tap first skips the
 * animation; the next closes the popup and, for a case reward, opens the matching instant case in
 * the case-opening popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

namespace Hangar
{
	public class GainRewardPopup : AbstractPopup
	{
		[SerializeField]
		private LevelRewards.RewardField caseField;
		[SerializeField]
		private LevelRewards.RewardField unitField;
		[SerializeField]
		private LevelRewards.RewardField mapField;
		[SerializeField]
		private LevelRewards.RewardField moneyField;

		[SerializeField]
		private Transform animationTarget;

		private Sequence showAnimation;

		private Data.LevelReward levelReward;

		public override void Show(object[] args = null)
		{
			base.Show(args);
			// base.Show still runs; the popup then closes itself when args[0] is not a
			// LevelReward.
			if (args != null && args.Length > 0 && args[0] is Data.LevelReward)
			{
				levelReward = (Data.LevelReward)args[0];
				Refresh();
			}
			else
				OnBackPressed();
		}

		public void Refresh()
		{
			// All fields are hidden first so that only the one matching Type is visible.
			caseField.Hide();
			unitField.Hide();
			mapField.Hide();
			moneyField.Hide();

			switch (levelReward.Type)
			{
				case Data.LevelReward.RewardType.Case:
					caseField.Show(0, levelReward.Value);
					break;
				case Data.LevelReward.RewardType.Unit:
					unitField.Show(0, levelReward.Value);
					break;
				case Data.LevelReward.RewardType.Map:
					mapField.Show(0, levelReward.Value);
					break;
				case Data.LevelReward.RewardType.Money:
					moneyField.Show(0, levelReward.Value);
					break;
			}

			animationTarget.localScale = Vector3.zero;
			if (showAnimation != null)
				showAnimation.Kill();
			showAnimation = DOTween.Sequence();
			// After 0.3 s the content overshoots to 1.1 in 0.3 s and settles at 1 in 0.1 s.
			showAnimation.AppendInterval(0.3f);
			showAnimation.Append(animationTarget.DOScale(1.1f, 0.3f));
			showAnimation.Append(animationTarget.DOScale(1f, 0.1f));
			showAnimation.OnComplete(() =>
			{
				animationTarget.localScale = Vector3.one;
			});
		}

		public void Click()
		{
			// Kill(true) jumps the animation to its end, so a tap while it plays only finishes it.
			if (showAnimation != null && showAnimation.IsActive() && showAnimation.IsPlaying())
				showAnimation.Kill(true);
			else
			{
				OnBackPressed();
				if (levelReward.Type == Data.LevelReward.RewardType.Case)
				{
					// Instant cases from index 1 on are searched for one whose Name equals the
					// reward's Value; if none matches, the case at index 0 is used.
					var caseInfo = PlayerInfo.PlayerCases.GetInstantCase(0);
					for (int i = 1; i < PlayerInfo.PlayerCases.InstantCaseCount; i++)
					{
						var @case = PlayerInfo.PlayerCases.GetInstantCase(i);
						if (@case != null && @case.Name == levelReward.Value)
						{
							caseInfo = @case;
							break;
						}
					}
					if (caseInfo != null)
					{
						ScreenController.Show<CasePanel.CaseOpen>(new object[] 
						{
							PlayerInfo.PlayerCases.OpenInstantCase(caseInfo),
							caseInfo
						});
					}
				}
			}
		}

		public override void Hide(System.Action onHideCallback)
		{
			base.Hide(onHideCallback);
			caseField.Hide();
			unitField.Hide();
			mapField.Hide();
		}
	}
}
