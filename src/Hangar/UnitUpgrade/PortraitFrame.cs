/*
 * Portrait panel for one unit. It borrows a pooled renderer and displays its texture. Available
 * units get the select button; unavailable ones instead show the player experience needed to
 * unlock them through level rewards. Show returns the previewed unit object so the caller can read
 * its weapons, and drags rotate the preview.
 */
using Hangar.UnitsSelector;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dordevel;

namespace Hangar.UnitUpgrade
{
	public class PortraitFrame : MonoBehaviour, IDragHandler
	{
		[SerializeField]
		private GameObject chosen = null;
		[SerializeField]
		private Text choseText = null;
        [SerializeField]
        private RawImage unitIcon = null;
        [SerializeField]
        private GameObject selectButton = null;
        [SerializeField]
        private GameObject unlockInfo = null;
        [SerializeField]
        private Default.Utils.NameTextField unlockInfoText = null;
        [SerializeField]
        private Text unlockInfoValue = null;
        [SerializeField]
        private float rotateSensitive = 1;

        private Action onSelect;

        private UnitRenderer unitRenderer;

        public Game.Unit.UnitObject Show(PlayerInfo.Units.Unit unit, Action onSelect)
        {
            this.onSelect = onSelect;
            chosen.SetActive(PlayerInfo.Units.SelectedUnit == unit);
            // The previous preview goes back to the pool first, so a refresh after an upgrade does not hold two.
            Hide();
            unitRenderer = UnitRendererController.Get(unit.Name);
            unitIcon.texture = unitRenderer.Texture;
            
            if (unit.IsAvailable)
            {
                selectButton.SetActive(true);
                unlockInfo.SetActive(false);
                choseText.text = Localizator.s(PlayerInfo.Units.SelectedUnit == unit ? "ok" : "choose").ToUpper();
            }
            else
            {
                selectButton.SetActive(false);
                unlockInfo.SetActive(true);

                int unlockExp = 0;
                Data.LevelReward[] rewards = Data.PlayerLevelsList.GetAllRewards();
                for (int i = 0; i < rewards.Length; i++)
                {
                    // Takes the first level reward that grants this unit; reward index i is
                    // treated as belonging to player level i + 2, so index 0 gives the experience
                    // to reach level 2. If no reward grants the unit, 0 is shown.
                    if (rewards[i].Type == Data.LevelReward.RewardType.Unit && rewards[i].Value == unit.Name)
                    {
                        unlockExp = Data.PlayerLevelsList.ExpToLevel(i + 2);
                        break;
                    }
                }

                unlockInfoText.text = Localizator.s("collect");
                unlockInfoValue.text = unlockExp.ToString();
            }
            
            return unitRenderer.UnitObject;
        }

        public void Hide()
        {
            if (unitRenderer != null)
            {
                UnitRendererController.Hide(unitRenderer);
            }
        }

	    public void OnDrag(PointerEventData eventData)
		{
            // Dragging turns the borrowed renderer, so Show must have run first.
            unitRenderer.Rotate(eventData.delta.x * rotateSensitive);
		}

		public void Select()
		{
			onSelect?.Invoke();
		}
	}
}
