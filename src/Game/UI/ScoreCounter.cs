/*
 * Shows a team deathmatch score and round timer. Init must be called first, because Update does
 * nothing until a game-over callback is set. Init subscribes to GameInfo.OnScoreChange, and each
 * change redraws both totals from GameInfo.TeamKills. Update counts the round down and reports the
 * result once, and OnDestroy removes the listener.
 */
namespace Game.UI
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Team deathmatch score: shows the kills of the player's team and of the enemy team and
    /// counts the round down; when it runs out the player's team wins with more kills.
    /// </summary>
    public class ScoreCounter : MonoBehaviour
    {
        [SerializeField]
        private Text leftText;
        [SerializeField]
        private Text rightText;
        [SerializeField]
        private Text timeText;

        private int playerTeam;
        private int enemyTeam;
        private float timeLeft;
        private bool ended;
        private Action<bool> onGameOver;

        public void Init(float roundTime, Action<bool> onGameOver)
        {
            this.onGameOver = onGameOver;
            timeLeft = roundTime;
            ended = false;
            playerTeam = GameInfo.PlayerUnit.UnitController.Team;
            // Assumes exactly two teams, numbered 0 and 1.
            enemyTeam = playerTeam == 0 ? 1 : 0;
            GameInfo.OnScoreChange.AddListener(OnScoreChange);
            RefreshScore();
            RefreshTime();
        }

        private int Kills(int team)
        {
            // A team with no entry in TeamKills counts as 0.
            return GameInfo.TeamKills.TryGetValue(team, out var kills) ? kills : 0;
        }

        private void OnScoreChange(int team)
        {
            // Both totals are redrawn, whichever team scored.
            RefreshScore();
        }

        private void RefreshScore()
        {
            leftText.text = Kills(playerTeam).ToString();
            rightText.text = Kills(enemyTeam).ToString();
        }

        private void RefreshTime()
        {
            var seconds = Mathf.CeilToInt(timeLeft);
            // For example, 125.3 seconds left rounds up to 126 and shows "2:06".
            timeText.text = $"{seconds / 60}:{seconds % 60:00}";
        }

        private void Update()
        {
            if (ended || onGameOver == null) return;
            // Clamped at zero so the clock never shows a negative time.
            timeLeft = Mathf.Max(0, timeLeft - Time.deltaTime);
            RefreshTime();
            if (timeLeft > 0) return;
            // Set before invoking, so the callback fires only once; a tie passes false.
            ended = true;
            onGameOver.Invoke(Kills(playerTeam) > Kills(enemyTeam));
        }

        private void OnDestroy()
        {
            GameInfo.OnScoreChange.RemoveListener(OnScoreChange);
        }
    }
}
