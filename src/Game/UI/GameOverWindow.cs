/*
 * Ends a battle by filling two team result tables and fading the window in while the game slows to
 * a stop. It also grants experience and, on a win, a case, and records statistics and an analytics
 * event. Show must run before Hangar, because Hangar reads the experience and case that Show
 * computed. Hangar then shows an ad and either the BattleReward popup or the menu scene.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Hangar;
using Default.Utils;
using Game.Unit;
using Data;
using DG.Tweening;
using Dordevel;

namespace Game.UI
{
	public class GameOverWindow : AnimatorHolder 
	{
		[SerializeField] CanvasGroup canvasGroup;
		[SerializeField] Transform leftTeam;
		[SerializeField] Transform rightTeam;
		[SerializeField] GameObject winTitle;
		[SerializeField] GameObject loseTitle;
		[SerializeField] Sprite playerSelect;
		[SerializeField] Color playerText;

		List<PlayerResultRow> leftTeamRows;
		List<PlayerResultRow> rightTeamRows;

		Sequence showSequence;

		int[] expGained;
		Case caseReward;
		bool winState;

		/// <summary>
		/// Row lists come from the children already placed under each team container; Show calls
		/// Init every time, so they are rebuilt on each showing.
		/// </summary>
		public override void Init()
		{
			if(canvasGroup==null) canvasGroup = GetComponent<CanvasGroup>();
			leftTeamRows = leftTeam.GetComponentsInChildren<PlayerResultRow>().ToList();
			rightTeamRows = rightTeam.GetComponentsInChildren<PlayerResultRow>().ToList();
			base.Init();
		}

		public void Show(bool win)
		{
			winState = win;
			Show();
		}

        /// <summary>
        /// Static, so the ad rotation keeps counting across game-over windows and scene loads.
        /// </summary>
        static int adCounter = 0;
		public override void Show()
		{
			Init();
			base.Show();
			SoundManager.Play(winState ? "win" : "lose", false);
			winTitle.gameObject.SetActive(winState);
			loseTitle.gameObject.SetActive(!winState);

			// Units are sorted by kills, highest first. Each goes to the left table if it is on
			// the player's team, otherwise to the right, with a separate running row index per
			// table.
			int leftIter = 0, rightIter = 0;
			PlayerResultRow playerRow = null;
			List<UnitObject> unitList =  GameInfo.Units.OrderByDescending(x => GameInfo.Kills[x.UnitController]).ToList();
			for (int i = 0; i < unitList.Count; i++) 
			{
				bool sameTeam = unitList[i].UnitController.Team == GameInfo.PlayerUnit.UnitController.Team;
				List<PlayerResultRow> rows = sameTeam ? leftTeamRows : rightTeamRows;
				PlayerResultRow row = rows.GetElementOrClone(sameTeam ? leftIter++ : rightIter++);
				// Remembers the player's own row so it can be highlighted after every row is
				// filled.
				if(unitList[i] == GameInfo.PlayerUnit) playerRow = row;
				row.Show(unitList[i]);
			}
			if(playerRow) playerRow.SetPlayer(playerSelect, playerText);
			if(showSequence!=null) showSequence.Kill();
			canvasGroup.alpha = 0;
			gameObject.SetActive(true);
			// Over one second the window fades in while Time.timeScale falls from 1 to 0; unscaled
			// update keeps the tween running as the time scale reaches zero.
			showSequence = DOTween.Sequence();
			showSequence.Append(canvasGroup.DOFade(1, 1));
			showSequence.Join(DOVirtual.Float(1,0,1, val => Time.timeScale = val));
			showSequence.SetUpdate(true);

            // Experience is 20 for a win or 10 otherwise, plus one per kill, plus one per 200
            // damage dealt (integer division). Example: a win with 3 kills and 950 damage gives 20
            // + 3 + 4 = 27.
            expGained = new int[3];
			expGained[0] = winState ? 20 : 10;
			expGained[1] += GameInfo.Kills[GameInfo.PlayerUnit.UnitController];
			expGained[2] += ((int)GameInfo.DamageDone[GameInfo.PlayerUnit.UnitController]) / 200;

            PlayerInfo.Money.Add(PlayerInfo.Money.Param.Experience, expGained.Sum());

			if(winState) 
			{
                caseReward = CaseList.GetCase(0);
				PlayerInfo.PlayerCases.AddCase(caseReward);
			} 
			else
			{
				caseReward = null; 
			}
			SendAnalitics(winState, expGained.Sum());
            
		}

        /// <summary>
        /// The counter cycles through 0, 1, 2: the first two calls of each cycle show an
        /// interstitial and the third shows a rewarded video.
        /// </summary>
        private void ShowAd()
        {
            if (adCounter % 3 != 2)
            {
                DordevelLocator.getPlugin().ShowInterstitial();
            }
            else
            {
                DordevelLocator.getPlugin().ShowRewardedVideoAd();
            }
            adCounter++;
        }

        public void Hangar()
		{
            ShowAd();

            // Opens the reward popup when there is a case or any experience. Its close callback
            // loads the menu scene, so the scene change waits until the player has clicked through
            // the popup.
            if (caseReward != null || expGained.Sum() > 0)
            {
                BattleReward.Show(caseReward, winState, expGained, () => {
                    Default.LoadLevel.Show("Menu_scene");
                });

            }
            else
            {
                Default.LoadLevel.Show("Menu_scene");
            }
		}

		/// <summary>
		/// Each figure goes both to the persistent player statistics and to the event payload.
		/// Damage is truncated to int for the statistics but sent unrounded in the event.
		/// </summary>
		void SendAnalitics(bool win, int exp)
		{
			PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.GameOver);
			Dictionary<string, object> eventProperties = new Dictionary<string, object>();

                DestroyableObject player = GameInfo.PlayerUnit.UnitController;
                int teamPlayer = player.Team;
                // Team ids are taken as 0 and 1, with the enemy being whichever of the two the
                // player is not.
                int teamEnemy = teamPlayer==0 ? 1 : 0;

                string state = "draw";
                if (win)
                {
                    state = "won";
                    PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.GameWon);
                }
                else
                {
                    state = "lose";
                }
                eventProperties.Add("state", state);
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Kill, GameInfo.Kills[player]);
                eventProperties.Add("kill", GameInfo.Kills[player]);
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Damage, (int)GameInfo.DamageDone[player]);
                eventProperties.Add("damage", GameInfo.DamageDone[player]);
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Death, GameInfo.Deaths[player]);
                eventProperties.Add("death", GameInfo.Deaths[player]);
                eventProperties.Add("team_score", GameInfo.TeamKills[teamPlayer]);
                eventProperties.Add("enemy_score", GameInfo.TeamKills[teamEnemy]);
                eventProperties.Add("exp", exp);
                eventProperties.Add("damage_taken", GameInfo.DamageTaken[player]);
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Shots, GameInfo.Shots[player]);
                eventProperties.Add("shots", GameInfo.Shots[player]);
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Hits, GameInfo.Hits[player]);
                eventProperties.Add("hits", GameInfo.Hits[player]);
                eventProperties.Add("map", MapList.GetMap(LoadParams.MapId).Name);
                eventProperties.Add("unit", PlayerInfo.Units.SelectedUnit.Name);

            Amplitude.Instance.logEvent("battle_over", eventProperties);
		}
	}
}
