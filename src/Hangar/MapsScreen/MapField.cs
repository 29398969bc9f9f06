/*
 * One slot on the maps screen. Show fills it from MapList for a map id and sets one of three
 * states: missing map, locked because the player's level is below the map's LevelRequired, or open
 * with its info button. Select passes the id to the callback only when the slot is open. ShowInfo
 * opens MapInfo with the id as its argument.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using Data;

namespace Hangar.MapsScreen
{
	public class MapField : MonoBehaviour
	{
		[SerializeField] private Text mapName;
		[SerializeField] private Text typeName;
		[SerializeField] private Image mapIcon;
		[SerializeField] private Image typeIcon;
		[SerializeField] private GameObject infoButton;
		[SerializeField] private GameObject lockObject;
		[SerializeField] private Default.Utils.NameTextField lockInfo;
		[SerializeField] private Text lockInfoValue;
		[SerializeField] private GameObject notExistObject;

		private int mapId;
		/// <summary>
		/// Set by Show; a missing or level-locked map blocks Select.
		/// </summary>
		private bool locked;

		private System.Action<int> onSelect;

		public void Show(int mapId, System.Action<int> onSelect)
		{
			this.mapId = mapId;
			this.onSelect = onSelect;

			var map = MapList.GetMap(mapId);
			// A missing map counts as locked and returns before any text or icon is set, so the
			// slot keeps what it showed before.
			if (map == null)
			{
				locked = true;
				infoButton.SetActive(false);
				lockObject.SetActive(false);
				notExistObject.SetActive(true);
				return;
			}

			notExistObject.SetActive(false);
			mapName.text = Localizator.s(map.Name, SystemLanguage.Unknown);
			mapIcon.sprite = map.Icon;
			if (typeName)
			{
				typeName.text = Localizator.s(map.Type.ToString(), SystemLanguage.Unknown);
			}
			typeIcon.sprite = MapList.GetMapTypeIcon(map.Type);

			if (map.LevelRequired > PlayerInfo.PlayerLevel.Level)
			{
				locked = true;
				infoButton.SetActive(false);
				lockObject.SetActive(true);
				lockInfo.text = Localizator.s("collect", SystemLanguage.Unknown);
				// Shows the experience needed to reach the required level.
				lockInfoValue.text = PlayerLevelsList.ExpToLevel(map.LevelRequired).ToString();
				typeIcon.gameObject.SetActive(false);
				mapName.gameObject.SetActive(false);
			}
			else
			{
				locked = false;
				infoButton.SetActive(true);
				lockObject.SetActive(false);
				typeIcon.gameObject.SetActive(true);
				mapName.gameObject.SetActive(true);
			}
		}

		public void ShowInfo()
		{
			ScreenController.Show<MapInfo>(new object[] { mapId });
		}

		public void Select()
		{
			if (locked)
			{
				return;
			}

			if (onSelect != null)
			{
				onSelect(mapId);
			}
		}
	}
}
