/*
 * One stat row. Label and value are always set, while icon, name and info button are optional
 * parts that are filled only when assigned. The info button appears only for non-empty info text,
 * and ShowInfo pops that stored text up beside the button.
 */
using Default.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.UnitUpgrade
{
	public class AbilityInfo : MonoBehaviour
	{
		[SerializeField]
		private NameTextField label = null;
		[SerializeField]
		private Text value = null;
		[SerializeField]
		private NameTextField name = null;
		[SerializeField]
		private Image icon = null;
		[SerializeField]
		private GameObject infoButton = null;

		private string info;

		public void Show(string label, string value, Sprite icon = null, string name = null, string info = null)
		{
			this.label.text = label;
			this.value.text = value;
			if (this.icon)
			{
				this.icon.sprite = icon;
			}
			if (this.name)
			{
				this.name.gameObject.SetActive(!string.IsNullOrEmpty(name));
				this.name.text = name;
			}
			if (infoButton)
			{
				infoButton.SetActive(!string.IsNullOrEmpty(info));
				this.info = info;
			}
		}

		public void ShowInfo()
		{
			NotePopup.Show(infoButton.transform.position, new Vector3(30, 30, 0), NotePopup.Allow.RightBottom, info);
		}
	}
}
