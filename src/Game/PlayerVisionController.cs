/*
 * Every LateUpdate, each unit in GameInfo.Units is shown if it is on the player unit's team or in
 * VisibilityController's visible set for that team, and hidden otherwise. The team is read on each
 * pass. Nothing runs until Init supplies the player unit.
 */
using UnityEngine;
using Game.Unit;

namespace Game
{
    /// <summary>
    /// Shows the player's teammates and the enemies the player's team sees, and hides every other
    /// enemy.
    /// </summary>
    public class PlayerVisionController : MonoBehaviour
    {
        private UnitObject player;

        public void Init(UnitObject player)
        {
            this.player = player;
            Refresh();
        }

        private void LateUpdate()
        {
            if (player != null) Refresh();
        }

        private void Refresh()
        {
            var team = player.UnitController.Team;
            var visible = VisibilityController.GetTeamVisible(team);
            for (int i = 0; i < GameInfo.Units.Count; ++i)
            {
                var unit = GameInfo.Units[i];
                if (unit == null) continue;
                if (unit.UnitController.Team == team || visible.Contains(unit)) unit.UnitRenderer.Show();
                else unit.UnitRenderer.Hide();
            }
        }
    }
}
