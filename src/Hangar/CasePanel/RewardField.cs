/*
 * Sets a reward's value text and swaps its icon only when a sprite is given; otherwise the
 * previous icon stays.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CasePanel
{
	public class RewardField : MonoBehaviour
	{
		[SerializeField]
		private Text value;
		[SerializeField]
		private Image icon;

		public void Show(string value, Sprite icon = null)
		{
			this.value.text = value;
			if (icon != null)
				this.icon.sprite = icon;
		}
	}
}
