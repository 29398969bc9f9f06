/*
 * Shows a level number and widens its background by deltaWidth for each digit after the first, so
 * level 12 gets baseWidth + deltaWidth.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.UnitsSelector
{
    public class LevelField : MonoBehaviour
    {
		[SerializeField]
		private Text textField = null;
		[SerializeField]
		private RectTransform scaledTransform = null;
		[SerializeField]
		private float baseWidth = 0;
		[SerializeField]
		private float deltaWidth = 0;

		public void Show(int level)
		{
			textField.text = level.ToString();

			scaledTransform.sizeDelta = new Vector2(baseWidth + deltaWidth * (textField.text.Length - 1), scaledTransform.sizeDelta.y);
		}
	}
}
