/*
 * Runs the intro tutorial scene as a list of serialized stages and saves its completion in
 * SavePrefs. Start waits for GameSceneInitializer and then starts TutorialRoutine. For each stage,
 * the routine sets the hint, weapon buttons and highlight, enables the trigger, spawns enemy
 * units, and waits until the stage goal is met. OnPlayerShoot stores the last weapon ID the player
 * fired, and the routine checks it. After the final stage the routine shows the completion UI, or
 * calls Complete, which saves the flag and loads the menu scene.
 */
using System.Collections;
using System.Linq;
using Game.UI;
using Game.Unit;
using UnityEngine;
using UnityEngine.SceneManagement;
using Dordevel;
using DG.Tweening;

namespace Game
{
	public class TutorialIntroController : MonoBehaviour
	{
		const string keyIntroComplete = "Tutorial_Intro_Complete";

		public static bool IsComplete
		{
			get => SavePrefs.GetInt(keyIntroComplete) == 1;
			set => SavePrefs.SetInt(keyIntroComplete, value ? 1 : 0);
		}

		[SerializeField] GameObject unitSpawnFxPrefab = null;
		[SerializeField] Stage[] stages;
		[SerializeField] LocalizeText hintText;
		[SerializeField] string completeHintText;
		[SerializeField] GameObject completeUI;
		[SerializeField] TutorialHighlight highlight;

		[System.Serializable]
		class Stage
		{
			public const string prefix = "tutorial_intro_";

			public string HintId => prefix + name;
			public string EventName => prefix + name;
			/// <summary>
			/// A stage with an empty name continues the previous one: it keeps the hint text and
			/// the analytics sequence.
			/// </summary>
			public bool continuePrevious => name.Length == 0;

			[SerializeField] public string name;
			[SerializeField] public string unit;
			[SerializeField] public Transform unitPlaces;
			[SerializeField, Range(0, 25)] public int unitShotsCount;
			[SerializeField] public TutorialPlayerTrigger trigger;
			[SerializeField] public Weapon.Purpose[] hideWeaponUI;
			[SerializeField] public string highlightObjectPath;
			[SerializeField, Range(1, 25)] public int unitHitsCount = 1;
			[SerializeField, Range(1, 100)] public int unitLevel = 1;
			/// <summary>
			/// A negative value means no weapon requirement. Zero or more completes the stage when
			/// the player fires the weapon with that ID.
			/// </summary>
			[SerializeField] public int requireUseWeaponId = -1;
		}

		/// <summary>
		/// int.MinValue never equals a non-negative requireUseWeaponId, so it stands for no shot
		/// recorded.
		/// </summary>
		private int lastShootWeaponId = int.MinValue;

		void Start()
		{
			var gameSceneInitializer = FindObjectOfType<GameSceneInitializer>();
			// Without a GameSceneInitializer, the tutorial never starts and this component turns
			// itself off.
			if (gameSceneInitializer == null)
			{
				enabled = false;
				return;
			}

			if (gameSceneInitializer.IsInitialized)
				Init();
			else
				gameSceneInitializer.OnInitialized.AddListener((_) => Init());
		}

		void Init()
		{
			StartCoroutine(TutorialRoutine());
		}


		public static void Show()
		{
			// The teams are set before the scene loads, so the scene is built with the tutorial
			// lineup.
			Game.TeamsInfo.GenerateTeamsTutorial();
			SceneManager.LoadScene("Tutorial_scene");
		}

		public void Complete()
		{
			IsComplete = true;

			SceneManager.LoadScene("Menu_scene");
		}



		IEnumerator TutorialRoutine()
		{
			Amplitude.Instance.logEvent("tutorial_intro_start");

			Game.UI.ScoreCounter scoreUI = FindObjectOfType<Game.UI.ScoreCounter>();
			if (scoreUI)
				scoreUI.gameObject.SetActive(false);

			if (completeUI)
				completeUI.gameObject.SetActive(false);


			UnitObject[] preCreatedUnits = FindObjectsOfType<UnitObject>();
			var player = GameInfo.PlayerUnit;
			Weapon playerBasicWeapon = player.GetWeapon(Weapon.Purpose.Basic);
			// This value is read once and feeds the health multiplier of every spawned unit.
			float playerBasicDamage = playerBasicWeapon.GetDamage(1);
			player.WeaponController.OnWeaponShoot.AddListener(OnPlayerShoot);

			// Every unit in the scene except the player is hidden, so only units spawned by stages
			// appear.
			for (int i = 0; i < preCreatedUnits.Length; i++)
				if (preCreatedUnits[i] != player)
					preCreatedUnits[i].gameObject.SetActive(false);

			var stageUnits = new System.Collections.Generic.List<UnitObject>();

			for (int i = 0; i < stages.Length; ++i)
				if (stages[i].trigger)
					stages[i].trigger.gameObject.SetActive(false);

			Stage stageSequenceStart = null;
			for (int stageIndex = 0; stageIndex < stages.Length; stageIndex++)
			{
				var stage = stages[stageIndex];

				// A named stage closes the current sequence, logs its _finished event, and becomes
				// the new sequence start. The very first stage starts a sequence even if it has no
				// name.
				if (!stage.continuePrevious || stageSequenceStart == null)
				{
					if (stageSequenceStart != null)
					{
						Amplitude.Instance.logEvent(stageSequenceStart.EventName + "_finished");
						UnityEngine.Debug.Log(stageSequenceStart.EventName + "_finished");
					}

					stageSequenceStart = stage;
				}

				if (!stage.continuePrevious)
					hintText.ID = stage.HintId;

				InputWeapon weaponUI = FindObjectOfType<InputWeapon>();
				if (weaponUI)
				{
					// Each weapon button is shown unless the stage lists its purpose in
					// hideWeaponUI.
					foreach (Weapon.Purpose purpose in System.Enum.GetValues(typeof(Weapon.Purpose)))
						weaponUI.Show(purpose, !stage.hideWeaponUI.Contains(purpose));
				}

				if (!string.IsNullOrEmpty(stage.highlightObjectPath))
				{
					GameObject obj = GameObject.Find(stage.highlightObjectPath);
					if (obj)
						highlight.Show(obj.GetComponent<RectTransform>());
				}
				else
					highlight.enabled = false;

				if (stage.trigger)
					stage.trigger.gameObject.SetActive(true);

				if (stage.unit.Length > 0 && stage.unitPlaces && stage.unitPlaces.childCount > 0)
				{
					for (int i = 0; i < stage.unitPlaces.childCount; i++)
					{
						var target = stage.unitPlaces.GetChild(i);

						// Each child of unitPlaces gets one enemy on team 1, named by its child
						// index and placed at that child's position and rotation.
						var go = UnitObject.Create(i.ToString(), Data.UnitsInfo.GetUnit(stage.unit), stage.unitLevel);
						go.UnitController.SetTeam(1);
						go.UnitController.SetName(string.Empty);
						go.transform.SetPositionAndRotation(target.position, target.rotation);
						// The multiplier is player basic damage times unitHitsCount, divided by
						// the unit's health. For example, damage 20, 3 hits and health 120 give
						// 0.5.
						go.UnitParams.SetMultiplier(
							Game.Unit.UnitParams.ParamType.Health,
							playerBasicDamage * stage.unitHitsCount / go.UnitParams[Game.Unit.UnitParams.ParamType.Health]
						);
						go.UnitController.Init(go);
						go.UnitController.Init();

						go.WeaponController.Target = player.transform;

						GameInfo.AddUnit(go);

						stageUnits.Add(go);

						// Each shooter starts after a random delay of up to 0.5 s.
						if (stage.unitShotsCount > 0)
							StartCoroutine(ShootDelayed(go, Weapon.Purpose.Basic, Random.value * 0.5f, stage.unitShotsCount));

						if (unitSpawnFxPrefab)
							Instantiate(unitSpawnFxPrefab, target);
					}
				}

				// A shot fired in an earlier stage does not count for this one.
				lastShootWeaponId = int.MinValue;
				bool stageCopmplete = false;
				do
				{
					yield return null;

					// Kills count only when the list holds units, and the list is cleared once all
					// of them are dead. Units from a stage that ended by trigger or weapon use
					// stay in the list and must also die in a later stage.
					bool unitsKilled = stageUnits.Count > 0 && stageUnits.All(unit => !unit.UnitController.IsAlive);
					bool triggered = stage.trigger && stage.trigger.IsTriggered;
					bool weaponUsed = (stage.requireUseWeaponId >= 0) && (stage.requireUseWeaponId == lastShootWeaponId);
					stageCopmplete = unitsKilled || triggered || weaponUsed;

					if (unitsKilled)
						stageUnits.Clear();
				} while (!stageCopmplete);

				if (stage.trigger)
					stage.trigger.gameObject.SetActive(false);
			}

			// The last sequence gets no _finished event; tutorial_intro_finish is logged instead.
			hintText.ID = completeHintText;

			Amplitude.Instance.logEvent("tutorial_intro_finish");

			// This is a realtime wait, so a paused time scale does not hold up the ending.
			yield return new WaitForSecondsRealtime(1f);
			if (completeUI)
				completeUI.gameObject.SetActive(true);
			else
				Complete();
		}


		IEnumerator ShootDelayed(UnitObject unit, Weapon.Purpose purpose, float delay, int shotCount = 1)
		{
			// Waits while the cooldown value is under 1, before the delay and again before every
			// shot. Each shot passes Vector3.zero, and WeaponController.Target was set to the
			// player earlier.
			yield return new WaitWhile(() => unit.WeaponController.GetCooldown(purpose) < 1f);
			yield return new WaitForSeconds(delay);

			for (int shot = 0; shot < shotCount; shot++)
			{
				yield return new WaitWhile(() => unit.WeaponController.GetCooldown(purpose) < 1f);
				unit.WeaponController.Shoot(purpose, Vector3.zero);
			}
		}

		void OnPlayerShoot(DestroyableObject player, Weapon weapon)
		{
			lastShootWeaponId = weapon.ID;
		}

		/// <summary>
		/// Editor context-menu entries that set or clear the saved completion flag.
		/// </summary>
		[ContextMenu("Mark Complete")]
		void DebugSetComplete()
		{
			IsComplete = true;
		}

		[ContextMenu("Mark Incomplete")]
		void DebugSetIncomplete()
		{
			IsComplete = false;
		}
	}
}
