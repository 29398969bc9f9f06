/*
 * Plays the case-opening popup in stages. The closed case scales in, and a tap swaps it to its
 * open sprite. Each reward then grows out of the case and shrinks into a row, and finally
 * everything glides to its resting layout and the get button appears. Each stage kills and
 * replaces the shared showSequence, and its OnComplete starts the next stage, so only one
 * animation runs at a time.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;

namespace Hangar.CasePanel
{
	public class CaseOpen : AbstractPopup
	{
		[SerializeField]
		private Image		caseIcon;
		[SerializeField]
		private RewardField unitsExpField;
		[SerializeField]
		private RewardField coinsField;
		[SerializeField]
		private RewardField crystalField;
		[SerializeField]
		private GameObject	getButton;
		[SerializeField]
		private GameObject	getTitle;

		[SerializeField]
		private Vector2		openedCasePosition;
		[SerializeField]
		private Vector2		fieldsPosition;

		private PlayerInfo.PlayerCases.CaseReward	reward;
		private Case	caseInfo;
		/// <summary>
		/// Number of rewards started so far; it also sets each reward's row slot and draw order.
		/// </summary>
		private int		rewardsShowed;
		private Sequence showSequence;
		/// <summary>
		/// Raised once the case has scaled in, so the next tap opens it; cleared as soon as opening
		/// starts.
		/// </summary>
		private bool	openCaseNext;
		private bool	animationOver;

		public override void Init()
		{
			base.Init();
			InstantHide();
		}

		public override void Show(object[] args = null)
		{
			// Without arguments there is nothing to show, so the popup hides and base.Show is
			// skipped.
			if (args == null)
			{
				InstantHide();
				return;
			}
			if (args.Length > 0)
				reward = args[0] as PlayerInfo.PlayerCases.CaseReward;
			if (args.Length > 1)
				caseInfo = args[1] as Case;
			base.Show(args);
			StartAnimation();
		}

		private void StartAnimation()
		{
			rewardsShowed = 0;
			unitsExpField.gameObject.SetActive(false);
			coinsField.gameObject.SetActive(false);
			crystalField.gameObject.SetActive(false);
			getButton.SetActive(false);
			getTitle.SetActive(false);
			openCaseNext = false;
			animationOver = false;
			ShowCase();
		}

		public void ShowCase()
		{
			caseIcon.sprite = caseInfo.Icon;
			// The case starts at x 0 on the opened row's height and at scale zero, then grows to
			// full size after a 0.2 s pause.
			caseIcon.rectTransform.anchoredPosition = new Vector2(0, openedCasePosition.y);
			caseIcon.rectTransform.localScale = Vector3.zero;
			if (showSequence != null)
				showSequence.Kill();
			showSequence = DOTween.Sequence();
			showSequence.AppendInterval(0.2f);
			showSequence.Append(caseIcon.rectTransform.DOScale(1, 0.5f));
			showSequence.OnComplete(() => 
			{
				caseIcon.rectTransform.localScale = Vector3.one;
				openCaseNext = true;
			});
		}

		public void OpenCase()
		{
			if (showSequence != null)
				showSequence.Kill();
			SoundManager.Play("loot-box-open");
			showSequence = DOTween.Sequence();
			// The open sprite swaps in at 0.25 s while the case swells to 1.1, then it settles
			// back to 1 in 0.1 s.
			showSequence.Append(DOVirtual.DelayedCall(0.25f, () => 
			{
				caseIcon.sprite = caseInfo.IconOpen;
			}));
			showSequence.Join(caseIcon.rectTransform.DOScale(1.1f, 0.25f));
			showSequence.Append(caseIcon.rectTransform.DOScale(1, 0.1f));
			// Sets sprite and scale again so the result holds even if the sequence was completed
			// early, then starts the reward chain.
			showSequence.OnComplete(() =>
			{ 
				caseIcon.rectTransform.localScale = Vector3.one;
				caseIcon.sprite = caseInfo.IconOpen;
				ShowNextReward();
			});
			openCaseNext = false;
		}

		public void ShowNextReward()
		{
			// Each reward's OnComplete calls this again, recursing through reward.Money until all
			// are shown.
			if (rewardsShowed >= reward.Money.Count)
			{
				PlaceToEndPositions();
				return;
			}
			RectTransform rewardTransform = null;
			switch (reward.Money[rewardsShowed].Type)
			{
				case PlayerInfo.Money.Param.Experience:
					rewardTransform = unitsExpField.GetComponent<RectTransform>();
					unitsExpField.Show(reward.Money[rewardsShowed].Value.ToString(), Data.UnitsInfo.GetUnit(reward.UnitName).Icon);
					break;
				case PlayerInfo.Money.Param.Money:
					rewardTransform = coinsField.GetComponent<RectTransform>();
					coinsField.Show(reward.Money[rewardsShowed].Value.ToString());
					break;
				case PlayerInfo.Money.Param.PremiumMoney:
					rewardTransform = crystalField.GetComponent<RectTransform>();
					crystalField.Show(reward.Money[rewardsShowed].Value.ToString());
					break;
			}
			rewardsShowed++;
			Vector2 endPosition = fieldsPosition;
			// Rewards line up 135 units apart from fieldsPosition, so the third reward ends at
			// fieldsPosition.x + 270.
			endPosition.x += 135f * (rewardsShowed - 1);
			rewardTransform.localScale = Vector3.zero;
			rewardTransform.anchoredPosition = new Vector2(0, caseIcon.rectTransform.anchoredPosition.y);
			// Each new reward is placed after the case and after earlier rewards in sibling order,
			// so it draws on top.
			rewardTransform.SetSiblingIndex(caseIcon.rectTransform.GetSiblingIndex() + rewardsShowed);
			rewardTransform.gameObject.SetActive(true);
			
			if (showSequence != null)
				showSequence.Kill();
			showSequence = DOTween.Sequence();
			showSequence.AppendInterval(0.2f);
			showSequence.AppendCallback(() =>
			{
				SoundManager.Play("swing-b-strong-02");
			});
			// After a sound, the reward grows to 2.2, holds 0.2 s, then shrinks to 0.5 while
			// flying to its slot.
			showSequence.Append(rewardTransform.DOScale(2.2f, 0.5f));
			showSequence.AppendInterval(0.2f);
			showSequence.Append(rewardTransform.DOScale(0.5f, 0.5f));
			showSequence.Join(rewardTransform.DOAnchorPos(endPosition, 0.5f));
			showSequence.OnComplete(() =>
			{
				rewardTransform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				rewardTransform.anchoredPosition = endPosition;
				ShowNextReward();
			});
		}

		public void PlaceToEndPositions()
		{
			if (showSequence != null)
				showSequence.Kill();
			showSequence = DOTween.Sequence();
			// The case move and every field tween are joined, so after a 0.3 s pause they all run
			// together for 0.5 s.
			showSequence.AppendInterval(0.3f);
			showSequence.Append(caseIcon.rectTransform.DOAnchorPos(openedCasePosition, 0.5f));
			for (int i = 0; i < reward.Money.Count; i++)
			{
				RectTransform field = null;
				switch (reward.Money[i].Type)
				{
					case PlayerInfo.Money.Param.Experience:
						field = unitsExpField.GetComponent<RectTransform>();
						break;
					case PlayerInfo.Money.Param.Money:
						field = coinsField.GetComponent<RectTransform>();
						break;
					case PlayerInfo.Money.Param.PremiumMoney:
						field = crystalField.GetComponent<RectTransform>();
						break;	
				}
				Vector2 position = fieldsPosition;
				// Centres the rewards 300 units apart around fieldsPosition.x: with three rewards
				// the offsets are -300, 0 and 300; with two, -150 and 150.
				position.x += (i - (reward.Money.Count - 1) / 2f) * 300f;
				showSequence.Join(field.DOScale(Vector3.one, 0.5f));
				showSequence.Join(field.DOAnchorPos(position, 0.5f));
			}
			animationOver = true;
			showSequence.OnComplete(() =>
			{
				animationOver = true;
				ShowGetButton();
				caseIcon.rectTransform.anchoredPosition = openedCasePosition;
				for (int i = 0; i < reward.Money.Count; i++)
				{
					RectTransform field = null;
					switch (reward.Money[i].Type)
					{
						case PlayerInfo.Money.Param.Experience:
							field = unitsExpField.GetComponent<RectTransform>();
							break;
						case PlayerInfo.Money.Param.Money:
							field = coinsField.GetComponent<RectTransform>();
							break;
						case PlayerInfo.Money.Param.PremiumMoney:
							field = crystalField.GetComponent<RectTransform>();
							break;
					}
					Vector2 position = fieldsPosition;
					position.x += (i - (reward.Money.Count - 1) / 2f) * 300f;
					field.localScale = Vector3.one;
					field.anchoredPosition = position;
				}
			});
		}

		public void ShowGetButton()
		{
			getButton.SetActive(true);
			getTitle.SetActive(true);
			animationOver = false;
		}

		public void NextStep()
		{
			// Kill(true) jumps the running stage to its end and runs its OnComplete, so a tap
			// during scale-in also sets openCaseNext and opens the case in the same call.
			if (showSequence != null && showSequence.IsActive() && showSequence.IsPlaying() && !showSequence.IsComplete())
				showSequence.Kill(true);
			if (openCaseNext)
				OpenCase();
			if (animationOver)
				ShowGetButton();
		}

		public override void Hide(Action onHideCallback)
		{
			// Killing first keeps completion callbacks from chaining into further stages after the
			// popup closes.
			if (showSequence != null && showSequence.IsActive())
				showSequence.Kill();
			base.Hide(onHideCallback);
		}
	}
}
