/*
 * Maps selection screen with four map slots for ids 0 to 3. Picking an open one stores the id in
 * Game.LoadParams.MapId, closes the screen through OnBackPressed, plays a click and logs a
 * map_select event with the map's name.
 */
using System.Collections.Generic;
using UnityEngine;
using Dordevel;
using Dordevel.UI;
using Default.Utils;

namespace Hangar.MapsScreen
{
	public class MapsScreen : AbstractScreen
	{
		[SerializeField] private List<MapField> mapsFields;

		public override void Show(object[] args = null)
		{
			Refresh();
			base.Show(args);
		}

		private void Refresh()
		{
			for (int i = 0; i < 4; i++)
			{
				mapsFields.GetElementOrClone(i).Show(i, MapSelect);
			}
		}

		private void MapSelect(int mapId)
		{
			Game.LoadParams.MapId = mapId;
			OnBackPressed();
			SoundManager.PlayClick();

			Amplitude.Instance.logEvent("map_select", new System.Collections.Generic.Dictionary<string, object>() { { "map", Data.MapList.GetMap(mapId).Name } });
		}
	}
}
