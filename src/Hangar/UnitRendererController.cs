/*
 * Pool of unit renderers. Get reuses the first inactive renderer or loads a new one from
 * Resources, and it always shows the requested unit. Hide deactivates pooled renderers instead of
 * destroying them, and destroys any renderer the pool does not hold.
 */
using PlayerInfo;
using System.Collections.Generic;
using UnityEngine;

namespace Hangar
{
	public static class UnitRendererController
	{
		private static List<UnitRenderer> renderers = new List<UnitRenderer>();
		
		public static UnitRenderer Get(string name)
		{
			Units.Unit unit = Units.Get(name);
			if (unit == null)
			{
				return null;
			}

			UnitRenderer renderer = null;
			for (int i = 0; i < renderers.Count; i++)
			{
                // Entries destroyed elsewhere compare equal to null in Unity and are pruned here;
                // i is stepped back so the entry that shifts into this index is not skipped.
                if (renderers[i] == null)
                {
                    renderers.RemoveAt(i);
                    i--;
                    continue;
                }

                if (!renderers[i].isActiveAndEnabled)
				{
					renderer = renderers[i];
					break;
				}
			}

			if (renderer == null)
			{
				renderer = GameObject.Instantiate<UnitRenderer>(Resources.Load<UnitRenderer>("UnitRenderer"));
				// New renderers are spaced 50 apart on x by pool size, so the third one created
				// sits at x = 100 and the previews do not overlap.
				renderer.transform.localPosition = Vector3.right * renderers.Count * 50;
				renderers.Add(renderer);
			}

			renderer.gameObject.SetActive(true);
			renderer.Show(unit);
			return renderer;
		}

		public static void Hide(UnitRenderer renderer)
		{
			if (renderers.Contains(renderer))
			{
				if (renderer.UnitObject != null)
				{
					GameObject.Destroy(renderer.UnitObject.gameObject);
				}
				renderer.gameObject.SetActive(false);
			}
			else
			{
				GameObject.Destroy(renderer.gameObject);
			}
		}
	}
}
