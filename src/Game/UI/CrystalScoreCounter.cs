/*
 * Tracks crystals carried by each unit and by each of two teams, shows the player's and the
 * enemy's totals, and runs the countdown that ends the round. Init registers every unit, hooks
 * each one's death, and gives the spawner the pickup callback. A pickup adds one to the unit and
 * its team. A death drops the unit's crystals back into the world and subtracts them from its
 * team. Every change goes through RefreshScore, which starts or cancels the win timer. While the
 * timer runs, Update drives RefreshTime until the deadline, when onTimeEnd reports whether the
 * player's team leads.
 */
namespace Game.UI
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Default.Utils;
    using Unit;
    using UnityEngine;
    using UnityEngine.UI;
    using Dordevel;

    public class CrystalScoreCounter : MonoBehaviour
    {
        [SerializeField]
        private Text leftText;
        [SerializeField]
        private Text rightText;
        [SerializeField]
        private Text timeText;

        [SerializeField]
        private SlicedProgressBar leftProgress;

        [SerializeField]
        private SlicedProgressBar rightProgress;

        [SerializeField]
        private Sprite crystalSprite;

        private bool timeEnded;
        private DateTime endTime;

        private int leftCrystals;
        private int rightCrystals;

        private Dictionary<DestroyableObject, int> unitCrystals;
        /// <summary>
        /// Indexed by team number and sized to two in Init, so only teams 0 and 1 fit.
        /// </summary>
        private int[] teamCrystals;

        private int playerTeam;
        private int enemyTeam;

        private bool winTimerStarted;
        private float winDelay;

        private Action<bool> onTimeEnd;

        private CrystalSpawner crystalSpawner;

        private AudioSource timerSound;

        public Dictionary<DestroyableObject, int> UnitCrystals => unitCrystals;
        public int[] TeamScore => teamCrystals;

        public void Init(float winDelay, CrystalSpawner crystalSpawner, Action<bool> onTimeEnd)
        {
            this.onTimeEnd = onTimeEnd;
            this.winDelay = winDelay;
            this.crystalSpawner = crystalSpawner;

            playerTeam = GameInfo.PlayerUnit.UnitController.Team;
            // With two teams, the enemy is whichever of 0 and 1 the player is not on.
            enemyTeam = this.playerTeam == 0 ? 1 : 0;

            this.unitCrystals = new Dictionary<DestroyableObject, int>();
            for (int i = 0; i < GameInfo.Units.Count; i++)
            {
                this.unitCrystals.Add(GameInfo.Units[i].UnitController, 0);
                GameInfo.Units[i].UnitController.OnDie.AddListener(UnitDead);
            }

            teamCrystals = new int[2];

            winTimerStarted = false;
            timeText.gameObject.SetActive(false);
            timeEnded = false;
            crystalSpawner.Init(CrystalPick);

            RefreshScore();
        }

        private void CrystalPick(UnitObject unit)
        {
            // The picker must have been registered in Init, because indexing the dictionary with
            // an unknown key throws KeyNotFoundException.
            unitCrystals[unit.UnitController] = unitCrystals[unit.UnitController] + 1;
            teamCrystals[unit.UnitController.Team] += 1;
            RefreshScore();
            // The count is published through AdditionInfo, which HealthBar reads every frame to
            // show a crystal badge beside the unit.
            unit.UnitController.AdditionInfo = new ValuePair<Sprite, string>(crystalSprite, unitCrystals[unit.UnitController].ToString());
        }

        private void UnitDead(DestroyableObject unit, DestroyableObject from)
        {
            // One crystal is respawned at the body for each one carried. For example, a unit with
            // 3 spawns 3 crystals and lowers its team total by 3.
            for (int i = 0; i < unitCrystals[unit]; i++)
            {
                crystalSpawner.SpawnCrystal(unit.Center);
            }
            teamCrystals[unit.Team] -= unitCrystals[unit];
            unitCrystals[unit] = 0;
            RefreshScore();
            // Clearing AdditionInfo makes the unit's health bar hide its crystal badge.
            unit.AdditionInfo = null;
        }

        private void RefreshScore()
        {
            this.leftText.text = teamCrystals[playerTeam].ToString();
            this.rightText.text = teamCrystals[enemyTeam].ToString();
            // The progress bars fill at 10 crystals, which is the same count that arms the win
            // timer below.
            this.leftProgress.fillAmount = teamCrystals[playerTeam] / 10f;
            this.rightProgress.fillAmount = teamCrystals[enemyTeam] / 10f;

            // The timer runs only while some team has at least 10 crystals and the totals differ.
            // For example, 10 to 7 starts it, and a later 10 to 10 falls into the else branch and
            // cancels it.
            if((teamCrystals[0] >= 10 || teamCrystals[1] >= 10) && teamCrystals[0] != teamCrystals[1])
            {
                if(!winTimerStarted)
                {
                    // The deadline is set once when the timer starts, so further pickups while it
                    // runs do not extend it.
                    this.endTime = SynchronizedTime.Time.AddSeconds(this.winDelay);
                    timeText.gameObject.SetActive(true);
                    winTimerStarted = true;

                    RefreshTime();

                    // The looping tick sound is created on first use and reused on later starts.
                    if (timerSound == null)
                    {
                        timerSound = SoundManager.Play("tick-tock", true);
                    }
                    else
                    {
                        if (!timerSound.isPlaying)
                        {
                            timerSound.Play();
                        }
                    }
                }
            }
            else
            {
                if (winTimerStarted)
                {
                    winTimerStarted = false;
                    timeText.gameObject.SetActive(false);
                    if (timerSound != null)
                    {
                        timerSound.Stop();
                    }
                }
            }
        }

        private void Update()
        {
            if (winTimerStarted)
            {
                RefreshTime();
            }
        }

        private void RefreshTime()
        {
            var remains = this.endTime - SynchronizedTime.Time;
            if (remains.TotalSeconds < 0)
            {
                timeText.text = "0";
                // timeEnded ensures the callback, the sound stop and the spawner stop happen once,
                // even though Update keeps calling here while winTimerStarted stays true.
                if (!timeEnded)
                {
                    if (onTimeEnd != null)
                    {
                        var playerTeam = GameInfo.PlayerUnit.UnitController.Team;
                        var enemyTeam = playerTeam == 0 ? 1 : 0;
                        // The comparison is strict, so the callback receives true only when the
                        // player's team holds more crystals.
                        onTimeEnd.Invoke(teamCrystals[playerTeam] > teamCrystals[enemyTeam]);
                    }
                    if (timerSound != null)
                    {
                        timerSound.Stop();
                    }
                    timeEnded = true;
                    crystalSpawner.Stop();
                }
            }
            else
            {
                // TimeSpan.Seconds is only the 0–59 seconds part of the time left. For example, 1
                // min 15 s remaining reads "15".
                timeText.text = $"{remains.Seconds:0}";
            }
        }
    }

}
