/*
 * Edits the player's name. Start loads it cut to 11 characters, OnEdit shows a warning below 3
 * characters, and OnEditEnd stores the text only when it is 3 to 11 characters long.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using PlayerInfo;

namespace Hangar
{
	public class NameEdit : MonoBehaviour
	{
		[SerializeField] private InputField inputField;
		[SerializeField] private Text warningText;

		private void Start()
		{
			if (PlayerStatistics.Name.Length > 11)
			{
				inputField.text = PlayerStatistics.Name.Substring(0, 11);
			}
			else
			{
				inputField.text = PlayerStatistics.Name;
			}
			OnEdit();
		}

		public void OnEdit()
		{
			if (inputField.text.Length < 3)
			{
				warningText.text = Localizator.s("warning_short_name", SystemLanguage.Unknown);
				warningText.gameObject.SetActive(true);
			}
			else
			{
				warningText.gameObject.SetActive(false);
			}
		}

		public void OnEditEnd()
		{
			// Example: "Bob" is saved, "Al" is not.
			if (inputField.text.Length >= 3 && inputField.text.Length < 12)
			{
				PlayerStatistics.Name = inputField.text;

				Amplitude.Instance.logEvent("nick_changed");
			}
		}
	}
}
