/*
 * Unit reward marker that shows a rendered image of the unit named by the data string, plus its
 * localized name in upper case.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

namespace Hangar.LevelRewards
{
	public class RewardFieldUnit : RewardField
	{
		[SerializeField] private RawImage icon;
		[SerializeField] private Text name;

		private UnitRenderer renderer;

		protected override void Refresh(string data)
		{
			// Releases the previous renderer first, so each field holds at most one.
			if (renderer != null)
			{
				UnitRendererController.Hide(renderer);
			}

			renderer = UnitRendererController.Get(data);
			icon.texture = renderer.Texture;
			// Keeps the texture's aspect ratio at a fixed height: at height 100, a 512 by 256
			// texture gives width 200.
			icon.rectTransform.sizeDelta = new Vector2(icon.rectTransform.sizeDelta.y/renderer.Texture.height*renderer.Texture.width, icon.rectTransform.sizeDelta.y);

			if (name)
			{
				name.text = Localizator.s(data, SystemLanguage.Unknown).ToUpper();
			}
		}

		public override void Hide()
		{
			if (renderer != null)
			{
				UnitRendererController.Hide(renderer);
			}
			base.Hide();
		}
	}
}
