/*
 * Popup showing a map's localized name, type, description and icons. Show reads the map id from
 * the first argument and refreshes before the base popup opens. With no arguments it keeps the
 * previous id and content.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using Data;

namespace Hangar.MapsScreen
{
	public class MapInfo : AbstractPopup
	{
		[SerializeField] private Text mapName;
		[SerializeField] private Text typeName;
		[SerializeField] private Text description;
		[SerializeField] private Image mapIcon;
		[SerializeField] private Image typeIcon;

		private int mapId;

		public override void Show(object[] args = null)
		{
			if (args != null && args.Length > 0)
			{
				// The argument must be a boxed int, as MapField.ShowInfo passes it.
				mapId = (int)args[0];
				Refresh();
			}
			base.Show(args);
		}

		private void Refresh()
		{
			var map = MapList.GetMap(mapId);
			mapName.text = Localizator.s(map.Name, SystemLanguage.Unknown);
			mapIcon.sprite = map.Icon;
			if (typeName)
			{
				typeName.text = Localizator.s(map.Type.ToString(), SystemLanguage.Unknown);
			}
			typeIcon.sprite = MapList.GetMapTypeIcon(map.Type);

			description.text = Localizator.s(map.Description, SystemLanguage.Unknown);
		}
	}
}
