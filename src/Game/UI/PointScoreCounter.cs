/*
 * Update runs capture and scoring each frame from teamsOnPoint, which the hold point fills through
 * OnUnitsChange. Refresh then pushes the scores, capture progress and overtime state to the UI.
 * Everything assumes two teams, indexed 0 and 1. Update does nothing before Init sets the callback
 * and stops for good once the game has ended. The callback gets true when the team holding the
 * point is the player's.
 */
namespace Game.UI
{
    using System;
    using System.Collections.Generic;
    using Default.Utils;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Hold-point score: a team that has been alone on the point for disputTime takes it (time while
    /// contested or empty is not lost); the owner scores one point a second and wins at holdTime, or,
    /// while the other team stands on the point then, once it is free of it or after overtime.
    /// </summary>
    public class PointScoreCounter : MonoBehaviour
    {
        [SerializeField]
        private Text leftText;
        [SerializeField]
        private Text rightText;
        [SerializeField]
        private SlicedProgressBar leftProgress;
        [SerializeField]
        private SlicedProgressBar rightProgress;
        [SerializeField]
        private SlicedProgressBar captureProgress;
        [SerializeField]
        private GameObject overtimeLabel;

        private float overtime;
        private float holdTime;
        private float disputTime;
        private HoldPointController holdPoint;
        private Action<bool> onGameOver;

        /// <summary>
        /// Seconds each team has held the point, capped at holdTime.
        /// </summary>
        private readonly float[] teamScore = new float[2];
        private readonly int[] teamsOnPoint = new int[2];
        /// <summary>
        /// -1 means no owner; likewise capturingTeam is -1 when nobody is challenging.
        /// </summary>
        private int pointControlled = -1;
        private int capturingTeam = -1;
        private float captureTime;
        private float overtimeLeft;
        private bool ended;
        private int playerTeam;

        public float[] TeamScore => teamScore;
        public int PointControlled => pointControlled;
        public int[] TeamsOnPoint => teamsOnPoint;

        public void Init(float overtime, float holdTime, float disputTime, HoldPointController holdPoint, Action<bool> onGameOver)
        {
            this.overtime = overtime;
            this.holdTime = holdTime;
            this.disputTime = disputTime;
            this.holdPoint = holdPoint;
            this.onGameOver = onGameOver;
            playerTeam = GameInfo.PlayerUnit.UnitController.Team;
            overtimeLeft = overtime;

            holdPoint.Init();
            holdPoint.OnUnitsChange.AddListener(OnUnitsChange);
            holdPoint.SetOwner(-1);
            Refresh();
        }

        private void OnUnitsChange(Dictionary<int, int> teams)
        {
            // A team missing from the dictionary counts as 0, and team ids other than 0 and 1 are
            // ignored.
            for (int i = 0; i < teamsOnPoint.Length; ++i)
                teamsOnPoint[i] = teams.TryGetValue(i, out var count) ? count : 0;
        }

        /// <summary>
        /// The only team with units on the point, or -1.
        /// </summary>
        private int AloneTeam
        {
            get
            {
                if (teamsOnPoint[0] > 0 && teamsOnPoint[1] == 0) return 0;
                if (teamsOnPoint[1] > 0 && teamsOnPoint[0] == 0) return 1;
                return -1;
            }
        }

        /// <summary>
        /// Overtime holds while the owner's score is already full and at least one enemy stands on
        /// the point.
        /// </summary>
        private bool Overtime => pointControlled >= 0 && teamScore[pointControlled] >= holdTime && teamsOnPoint[1 - pointControlled] > 0;

        private void Update()
        {
            if (ended || onGameOver == null) return;
            var dt = Time.deltaTime;

            var alone = AloneTeam;
            // With disputTime 5, team 1 alone for 3 s gives captureTime 3; if both teams then
            // stand on it, alone is -1, neither branch runs and the 3 s are kept; 2 more seconds
            // alone and team 1 takes the point.
            if (alone >= 0 && alone != pointControlled)
            {
                // Progress starts again when another team is the one alone on the point.
                if (capturingTeam != alone) captureTime = 0;
                capturingTeam = alone;
                captureTime += dt;
                if (captureTime >= disputTime)
                {
                    // The new owner's overtime budget starts full again.
                    pointControlled = alone;
                    holdPoint.SetOwner(alone);
                    capturingTeam = -1;
                    captureTime = 0;
                    overtimeLeft = overtime;
                }
            }
            else if (alone >= 0)
            {
                // The owner alone on the point clears the challenge.
                capturingTeam = -1;
                captureTime = 0;
            }

            if (pointControlled >= 0)
            {
                // With holdTime 60, a score of 59.99 plus a dt of 0.02 is capped to 60.
                teamScore[pointControlled] = Mathf.Min(holdTime, teamScore[pointControlled] + dt);
                if (Overtime) overtimeLeft -= dt;
                // overtimeLeft is reset only by Init and by a capture, so separate visits by the
                // enemy during overtime draw on the same budget.
                if (teamScore[pointControlled] >= holdTime && (!Overtime || overtimeLeft <= 0))
                {
                    ended = true;
                    Refresh();
                    onGameOver.Invoke(pointControlled == playerTeam);
                    return;
                }
            }
            Refresh();
        }

        private void Refresh()
        {
            // The player's team is always on the left.
            var enemyTeam = playerTeam == 0 ? 1 : 0;
            leftText.text = Mathf.FloorToInt(teamScore[playerTeam]).ToString();
            rightText.text = Mathf.FloorToInt(teamScore[enemyTeam]).ToString();
            // Scores are capped at holdTime, so both bars stay within 0 to 1.
            leftProgress.fillAmount = teamScore[playerTeam] / holdTime;
            rightProgress.fillAmount = teamScore[enemyTeam] / holdTime;
            // Shows the challenger's progress toward disputTime; a disputTime of 0 shows an empty
            // bar.
            captureProgress.fillAmount = disputTime > 0 ? captureTime / disputTime : 0;
            overtimeLabel.SetActive(Overtime);
        }
    }
}
