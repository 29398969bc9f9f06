/*
 * Map reward marker: the data string is parsed as an integer map id, and the map's localized name,
 * its type icon and, when that text exists, its localized type name are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using Data;
using Dordevel;

namespace Hangar.LevelRewards
{
	public class RewardFieldMap : RewardField
	{
		[SerializeField] private Text mapName;
		[SerializeField] private Text mapTypeName;
		[SerializeField] private Image mapTypeIcon;

		protected override void Refresh(string data)
		{
			// Convert.ToInt32 throws on non-numeric data.
			var map = MapList.GetMap(System.Convert.ToInt32(data));
			mapName.text = Localizator.s(map.Name, SystemLanguage.Unknown);
			if (mapTypeName)
			{
				mapTypeName.text = Localizator.s(map.Type.ToString(), SystemLanguage.Unknown);
			}
			mapTypeIcon.sprite = MapList.GetMapTypeIcon(map.Type);
		}
	}
}
