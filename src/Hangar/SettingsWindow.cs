/*
 * Settings window that mirrors sound, music, the joystick centre lock and the language into
 * toggles and localized on/off labels. Refresh pulls the current values before the window shows.
 * Each toggle handler writes its setting back and relabels only its own text. The language switch
 * relabels every label, because the on/off strings depend on the language.
 */
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

namespace Hangar
{
	public class SettingsWindow : Dordevel.UI.AbstractScreen
	{
		[SerializeField]
		private Toggle sound = null;
		[SerializeField]
		private Toggle music = null;
		[SerializeField]
		private Text soundText = null;
		[SerializeField]
		private Text musicText = null;
		[SerializeField]
		private Toggle lockJoystick = null;
		[SerializeField]
		private Text lockJoystickText = null;

		[SerializeField]
		private Text languageText = null;

		public void Refresh()
		{
            // Any level above zero counts as on; the handlers below only ever write 1 or 0.
            sound.isOn = SoundManager.GetSoundLevel() > 0;
            music.isOn = SoundManager.GetMusicLevel() > 0;
            lockJoystick.isOn = InputJoystick.LockCenter;

            soundText.text = Localizator.s(sound.isOn ? "on" : "off").ToUpper();
            musicText.text = Localizator.s(music.isOn ? "on" : "off").ToUpper();
            lockJoystickText.text = Localizator.s(lockJoystick.isOn ? "on" : "off").ToUpper();
            // The language label is fixed text for each language and is not looked up through the
            // localizer.
            languageText.text = Localizator.GetLanguage() == SystemLanguage.Russian ? "РУССКИЙ" : "ENGLISH";
		}

		public override void Show(object[] args = null)
		{
			Refresh();
			base.Show(args);
		}

		public void Sound(bool state)
		{
			SoundManager.SetSoundLevel(state ? 1 : 0);
			soundText.text = Localizator.s(sound.isOn ? "on" : "off").ToUpper();
		}

		public void Music(bool state)
		{
			SoundManager.SetMusicLevel(state ? 1 : 0);
			musicText.text = Localizator.s(music.isOn ? "on" : "off").ToUpper();
		}

		public void LockJoystick(bool state)
		{
			InputJoystick.LockCenter = state;
			lockJoystickText.text = Localizator.s(lockJoystick.isOn ? "on" : "off").ToUpper();
		}

		public void Language()
        {
			// Switches between exactly two languages: Russian goes to English, and any other
			// current language goes to Russian.
			Localizator.SetLanguage(Localizator.GetLanguage() == SystemLanguage.Russian ? SystemLanguage.English : SystemLanguage.Russian);
            languageText.text = Localizator.GetLanguage() == SystemLanguage.Russian ? "РУССКИЙ" : "ENGLISH";
            soundText.text = Localizator.s(sound.isOn ? "on" : "off").ToUpper();
            musicText.text = Localizator.s(music.isOn ? "on" : "off").ToUpper();
            lockJoystickText.text = Localizator.s(lockJoystick.isOn ? "on" : "off").ToUpper();
        }
	}
}
