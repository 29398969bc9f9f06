/*
 * Assigns pooled health bars each frame to the units the player's team can see plus every unit on
 * that team. Bars whose target has left that set are faded out and returned to the free list. New
 * targets take the first free bar, colored for the player, a teammate or an enemy. Init must run
 * before the first Update, since it fills the pool and creates the maps.
 */
namespace Game.UI
{
    using Default.Utils;
    using System.Collections.Generic;
    using System.Linq;
    using Unit;
    using UnityEngine;

    public class HealthBarsController : MonoBehaviour
    {
        [SerializeField]

        private Transform healthBarsParent;
        [SerializeField]
        private Color friendlyColor;
        [SerializeField]
        private Color enemyColor;
        [SerializeField]
        private Color playerColor;

        [SerializeField]
        private PlayerReloadBar playerReloadBar;

        private DestroyableObject playerTank;

        private List<HealthBar> healthBars;

        private Dictionary<DestroyableObject, HealthBar> activeHealthBars;
        /// <summary>
        /// Mirrors the dictionary's keys, so the removal loop can walk and delete entries by index.
        /// </summary>
        private List<DestroyableObject> activeHealthBarsKeys;

        public void Init(DestroyableObject playerTank)
        {
            this.playerTank = playerTank;
            // The pool starts at 15 bars; Refresh clones more when only one is left free.
            healthBarsParent.GenerateObjects(15);
            healthBars = healthBarsParent.GetComponentsInChildren<HealthBar>().ToList();
            for (int i = 0; i < healthBars.Count; i++)
            {
                healthBars[i].Init();
                healthBars[i].InstantHide();
            }
            this.activeHealthBars = new Dictionary<DestroyableObject, HealthBar>();
            this.activeHealthBarsKeys = new List<DestroyableObject>();
        }

        private void Update()
        {
            Refresh();
        }

        private void Refresh()
        {
            var visible = VisibilityController.GetTeamVisible(playerTank.Team);
            List<DestroyableObject> targets = new List<DestroyableObject>();
            for (int i = 0; i < visible.Count; i++)
            {
                targets.Add(visible[i].UnitController);
            }
            for (int i = 0; i < GameInfo.Units.Count; i++)
            {
                if (GameInfo.Units[i].UnitController.Team == playerTank.Team)
                {
                    targets.Add(GameInfo.Units[i].UnitController);
                }
            }

            for (int i = 0; i < activeHealthBarsKeys.Count; i++)
            {
                if (!targets.Contains(activeHealthBarsKeys[i]))
                {
                    activeHealthBars[activeHealthBarsKeys[i]].Hide();
                    // The bar is returned to the free list while it is still fading out.
                    healthBars.Add(activeHealthBars[activeHealthBarsKeys[i]]);
                    activeHealthBars.Remove(activeHealthBarsKeys[i]);
                    // Stepping i back keeps the element that shifted into slot i from being
                    // skipped.
                    activeHealthBarsKeys.RemoveAt(i);
                    i--;
                }
            }

            for (int i = 0; i < targets.Count; i++)
            {
                if (!activeHealthBars.ContainsKey(targets[i]))
                {
                    if (healthBars.Count == 1)
                    {
                        var bar = healthBars.GetElementOrClone(1);
                        // The bar obtained here is activated, set up and hidden the same way Init
                        // prepares the starting pool.
                        bar.gameObject.SetActive(true);
                        bar.Init();
                        bar.InstantHide();
                    }
                    // healthBars[0] is the free bar being taken. It leaves the free list only
                    // after Show is called on it.
                    activeHealthBars.Add(targets[i], healthBars[0]);
                    activeHealthBarsKeys.Add(targets[i]);
                    var color = enemyColor;
                    if (targets[i] == playerTank)
                    {
                        color = playerColor;
                        // The reload bar is parented under the player's health bar, so it moves
                        // with it.
                        playerReloadBar.Show(GameInfo.PlayerUnit, healthBars[0].transform);
                    }
                    else if (targets[i].Team == playerTank.Team)
                    {
                        color = friendlyColor;
                    }
                    healthBars[0].Show(targets[i], null, color);
                    healthBars.RemoveAt(0);
                }
            }
        }
    }
}
