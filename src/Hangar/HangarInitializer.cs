/*
 * Sets up the hangar scene. Awake initializes saved preferences, synchronized time and player
 * info. The Start coroutine then plays music, sends player stats to Amplitude, grants level
 * rewards, initializes the camera and spawns the selected unit at tankPlace. SpawnUnit keeps one
 * unit model in HangarInfo.Unit and replaces it whenever Units.OnUnitSelected fires. OnDestroy
 * removes that listener and saves preferences.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;
using Dordevel.UI;
using Default.Utils;
using Data;
using PlayerInfo;

namespace Hangar
{
	public class HangarInitializer : MonoBehaviour
	{
		/// <summary>
		/// Static, so it survives scene reloads; the Session counter is raised only the first time
		/// the hangar starts in a run.
		/// </summary>
		private static bool sessionStarted;

		[SerializeField] private HangarCamera camera;
		[SerializeField] private UnityEngine.Transform tankPlace;
		[SerializeField] private TestButtons testButtons;
		[SerializeField] private UnitRotation unitRotation;

		private void Awake()
		{
			SavePrefs.Init();
			SynchronizedTime.Init();
			PlayerInfoInitializer.Init();
		}

		private IEnumerator Start()
		{
			SoundManager.PlayMusic("SampleArtist_-_Unreached");
			SetAmplitudeUserProperties();
			// Passing null as the close callback; this call also runs LevelRewards.CheckRewards
			// for the current level.
			LevelUp.Show(null);

			if (camera != null)
			{
				camera.Init();
				HangarInfo.Camera = camera;
			}

			// Later selections replace the model through the same method, and OnDestroy removes
			// this listener.
			Units.OnUnitSelected.AddListener(SpawnUnit);
			SpawnUnit(Units.SelectedUnit);

			ScreenController.Show<MoneyBar>();

			Time.timeScale = 1;

			testButtons.Init();

			if (unitRotation)
			{
				unitRotation.Init(tankPlace);
			}

			// The loading screen is hidden one frame after setup.
			yield return null;
			Default.LoadLevel.Hide();

			// Shows an empty note far above the origin, then hides it one frame later.
			NotePopup.Show(Vector3.zero, Vector3.up*10000, NotePopup.Allow.Center, string.Empty);
			yield return null;
			NotePopup.HideStatic();
		}

		private void SpawnUnit(Units.Unit unit)
		{
			// Unity's bool conversion treats a destroyed object as absent, so only a live model is
			// destroyed before the new one is created.
			if (HangarInfo.Unit)
			{
				Destroy(HangarInfo.Unit.gameObject);
			}

			HangarInfo.Unit = UnitHangar.Create("Local", unit.Info, unit.Level);
			HangarInfo.Unit.transform.SetParent(tankPlace);
			HangarInfo.Unit.transform.localPosition = Vector3.zero;
			HangarInfo.Unit.transform.localEulerAngles = Vector3.zero;
			HangarInfo.Unit.transform.localScale = Vector3.one;
		}

		private void OnDestroy()
		{
			Units.OnUnitSelected.RemoveListener(SpawnUnit);
			SavePrefs.Save();
		}

		private void SetAmplitudeUserProperties()
		{
			if (!sessionStarted)
			{
				PlayerStatistics.Add(PlayerStatistics.ParamType.Session, 1);
				sessionStarted = true;
			}

			var parameters = new Dictionary<string, object>();
			parameters.Add("session", PlayerStatistics.Get(PlayerStatistics.ParamType.Session));
			parameters.Add("level", PlayerLevel.Level);
			parameters.Add("game_start", PlayerStatistics.Get(PlayerStatistics.ParamType.GameStart));
			parameters.Add("game_over", PlayerStatistics.Get(PlayerStatistics.ParamType.GameOver));
			parameters.Add("game_won", PlayerStatistics.Get(PlayerStatistics.ParamType.GameWon));
			parameters.Add("cases_open", PlayerStatistics.Get(PlayerStatistics.ParamType.CasesOpen));
			parameters.Add("money", Money.Get(Money.Param.Money));
			parameters.Add("crystals", Money.Get(Money.Param.PremiumMoney));
			parameters.Add("kill", PlayerStatistics.Get(PlayerStatistics.ParamType.Kill));
			parameters.Add("death", PlayerStatistics.Get(PlayerStatistics.ParamType.Death));

			Amplitude.Instance.setUserProperties(parameters);
		}
	}
}
