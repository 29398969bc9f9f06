/*
 * Builds a horizontal level-reward track and grants rewards the player's level has reached.
 * Refresh places one RewardPoint and one reward field for each entry of
 * PlayerLevelsList.GetAllRewards; entry i belongs to level i + 2. It then fills a progress bar up
 * to the player's experience and scrolls the container so the next level's reward is centered.
 * CheckRewards is static and is called from LevelUp.Show. Hide stops the scroll tween and
 * deactivates the reward fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Default.Utils;
using Dordevel;
using Dordevel.UI;
using Data;
using PlayerInfo;

namespace Hangar.LevelRewards
{
	public class LevelRewards : AbstractScreen
	{
		[SerializeField] private RectTransform fillLine;
		[SerializeField] private RectTransform line;
		[SerializeField] private List<RewardPoint> rewardPoints;
		[SerializeField] private List<RewardFieldCase> rewardCases;
		[SerializeField] private List<RewardFieldUnit> rewardUnits;
		[SerializeField] private List<RewardFieldMap> rewardMaps;
		[SerializeField] private List<RewardFieldMoney> rewardMoney;
		[SerializeField] private float rewardInterval = 300;
		[SerializeField] private float secondLevelStart = 0.2f;
		[SerializeField] private RectTransform container;
		[SerializeField] private float containerOverSize = 200;

		private Tween nextRewardAnimation;

		public override void Show(object[] args = null)
		{
			base.Show(args);
			Refresh();
		}

		[ContextMenu("RefreshLine")]
		private void Refresh()
		{
			var rewards = PlayerLevelsList.GetAllRewards();
			// Example with 10 rewards and the default interval 300 and offset 0.2: the line is (10
			// - 0.5 + 0.2) * 300 + 1200 = 4110 wide, and the container below becomes 4110 - 1200 +
			// 200 = 3110.
			line.sizeDelta = new Vector2((rewards.Length - 0.5f + secondLevelStart)*rewardInterval + 1200, line.sizeDelta.y);
			line.anchoredPosition = new Vector2(containerOverSize, line.anchoredPosition.y);
			container.sizeDelta = new Vector2(line.sizeDelta.x - 1200 + containerOverSize, container.sizeDelta.y);

			// Each type keeps its own counter, so each list hands out its next element however the
			// types interleave.
			int caseId = 0;
			int unitId = 0;
			int mapId = 0;
			int moneyId = 0;

			float nextPosition = 0;
			for (int i = 0; i < rewards.Length; i++)
			{
				var point = rewardPoints.GetElementOrClone(i);
				// Level i + 2 sits at (i + 0.2) * 300, so with the defaults level 2 is at 60,
				// level 3 at 360 and level 4 at 660.
				float position = (i + secondLevelStart)*rewardInterval;
				point.Show(position, PlayerLevelsList.ExpToLevel(i + 2));

				// Marks the entry for the level after the current one; at level 3 this is i = 2,
				// position 660. If no entry matches, nextPosition stays 0.
				if (i + 2 == PlayerLevel.Level + 1)
				{
					nextPosition = position;
				}

				RewardField field = null;
				switch (rewards[i].Type)
				{
					case LevelReward.RewardType.Case: field = rewardCases.GetElementOrClone(caseId++); break;
					case LevelReward.RewardType.Map: field = rewardMaps.GetElementOrClone(mapId++); break;
					case LevelReward.RewardType.Unit: field = rewardUnits.GetElementOrClone(unitId++); break;
					case LevelReward.RewardType.Money: field = rewardMoney.GetElementOrClone(moneyId++); break;
				}
				field.Show(position, rewards[i].Value);
			}

			float fillSize = 0;
			// Below level 2 the bar covers only the gap from 0 to the level 2 point at 0.2 *
			// interval, scaled by ExpAmountToLevelUp.
			if (PlayerLevel.Level < 2)
			{
				fillSize = PlayerLevel.ExpAmountToLevelUp*rewardInterval*0.2f;
			}
			else
			{
				// Example: level 3 with ExpAmountToLevelUp 0.5 gives (1 + 0.2 + 0.5) * 300 = 510,
				// halfway between the level 3 point at 360 and the level 4 point at 660.
				fillSize = ((PlayerLevel.Level - 2) + 0.2f + PlayerLevel.ExpAmountToLevelUp)*rewardInterval;
			}
			fillLine.sizeDelta = new Vector2(fillSize, line.sizeDelta.y);

			container.anchoredPosition = new Vector2(0, container.anchoredPosition.y);

			if (nextRewardAnimation != null)
			{
				nextRewardAnimation.Kill();
			}

			StartCoroutine(MoveToNextReward(nextPosition));
		}

		/// <summary>
		/// Waits one frame, then tweens the container over 0.2 s so the given position sits at the
		/// viewport's center. With position 660 and a 1000-wide viewport, the target x is -660 -
		/// 200 + 500 = -360.
		/// </summary>
		private IEnumerator MoveToNextReward(float position)
		{
			yield return null;

			var viewportTransform = container.parent.GetComponent<RectTransform>();
			nextRewardAnimation = container.DOAnchorPosX(-position - containerOverSize + viewportTransform.rect.width*0.5f, 0.2f);
		}

		public static void CheckRewards(int level)
		{
			var rewards = PlayerLevelsList.GetAllRewards();
			if (rewards == null || rewards.Length == 0)
			{
				return;
			}

			// Holds the level numbers whose case or money reward was already given; both types
			// share this one list under one key.
			List<int> casesGain = SavePrefs.Get<int[]>("LevelRewards_casesGain", new int[0]).ToList();

			// Visits every reward up to the given level; at level 4 that is entries 0 to 2, for
			// levels 2, 3 and 4.
			for (int i = 0; i < rewards.Length && level >= i + 2; i++)
			{
				switch (rewards[i].Type)
				{
					case LevelReward.RewardType.Case:
						if (!casesGain.Contains(i + 2))
						{
							// The level is recorded only when AddCase succeeds, so a case that
							// could not be added is tried again on the next call.
							if (PlayerCases.AddCase(CaseList.GetCase(rewards[i].Value)))
							{
								casesGain.Add(i + 2);
								SavePrefs.Set<int[]>("LevelRewards_casesGain", casesGain.ToArray());
							}
						}
						break;
					case LevelReward.RewardType.Map: break;
					case LevelReward.RewardType.Unit:
						// Unit rewards keep no record, since raising the unit's level to at least
						// 1 can repeat with no further effect.
						var unit = Units.Get(rewards[i].Value);
						if (unit.Level < 1)
						{
							unit.Level = 1;
						}
						break;
					case LevelReward.RewardType.Money:
						if (!casesGain.Contains(i + 2))
						{
							// The amount comes from the same parser the money field uses for
							// display.
							Money.Add(RewardFieldMoney.GetPrice(rewards[i].Value));
							casesGain.Add(i + 2);
							SavePrefs.Set<int[]>("LevelRewards_casesGain", casesGain.ToArray());
						}
						break;
				}
			}
		}

		public override void Hide(System.Action onHideCallback)
		{
			if (nextRewardAnimation != null)
			{
				nextRewardAnimation.Kill();
			}

			base.Hide(onHideCallback);

			for (int i = 0; i < rewardCases.Count; i++)
			{
				rewardCases[i].Hide();
			}
			for (int i = 0; i < rewardUnits.Count; i++)
			{
				rewardUnits[i].Hide();
			}
			for (int i = 0; i < rewardMaps.Count; i++)
			{
				rewardMaps[i].Hide();
			}
			for (int i = 0; i < rewardMoney.Count; i++)
			{
				rewardMoney[i].Hide();
			}
		}
	}
}
