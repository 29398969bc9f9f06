/*
 * Boots a match scene. Awake initialises save prefs, synchronized time and player info. The Start
 * coroutine then resets the statistics, prepares the map, spawns one unit for each team member in
 * TeamsInfo and registers it with GameInfo. Non-local members get an AI component, and the local
 * one becomes PlayerUnit, which the vision controller, camera and fight UI take afterwards. After
 * one frame, Start sets the time scale to 1, records a game start, hides the loading screen and
 * raises OnInitialized with true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Game
{

    public class GameSceneInitializer : MonoBehaviour
    {
        private bool isInitialized;

        public bool IsInitialized
        {
            get { return isInitialized; }
            // Setting the property stores the value and raises OnInitialized with it in a single
            // step.
            private set { OnInitialized.Invoke(isInitialized = value); }
        }

        public readonly UnityEngine.Events.UnityEvent<bool> OnInitialized = new Default.Utils.Event<bool>();

        private void Awake()
        {
            Dordevel.SavePrefs.Init();
            Default.Utils.SynchronizedTime.Init();
            PlayerInfo.PlayerInfoInitializer.Init();
        }


        private IEnumerator Start()
        {
            Dordevel.SoundManager.PlayMusic("music_gameplay");

            GameInfo.Reset();

            ExplosionController.Init();
            BulletController.Init();
            GameInfo.RespDelay = 5;

            var mapInfo = FindObjectOfType<MapInfo>();
            mapInfo.Init();

            for (int i = 0; i < TeamsInfo.Teams.Count; ++i)
            {
                for (int j = 0; j < TeamsInfo.Teams[i].Count; ++j)
                {
                    var teammate = TeamsInfo.Teams[i][j];
                    var unit = Unit.UnitObject.Create(teammate.Name, teammate.UnitInfo, teammate.Level);
                    // The team index is the team's position in TeamsInfo.Teams, so members of the
                    // second list get team 1.
                    unit.UnitController.SetTeam(i);
                    unit.UnitController.SetName(teammate.Name);
                    GameInfo.AddUnit(unit);
                    if (teammate.IsLocal) GameInfo.PlayerUnit = unit; 
                    else unit.gameObject.AddComponent<AI.TankDuelist2>().Init(unit, mapInfo);
                }
            }

            var respController = gameObject.AddComponent<RespController>();
            respController.Init(mapInfo);

            VisibilityController.Reset();
            // Receives GameInfo.Units, so it must come after the loop that fills that list.
            VisibilityController.Start(GameInfo.Units);

            var visController = gameObject.AddComponent<PlayerVisionController>();
            visController.Init(GameInfo.PlayerUnit);

            var playerCamera = Instantiate(Resources.Load<PlayerCamera>("PlayerCamera"));
            playerCamera.Show(GameInfo.PlayerUnit.transform, 0, mapInfo.Center);

            var fightUI = new GameObject("FightUI").AddComponent<UI.FightUI>();
            fightUI.Init(GameInfo.PlayerUnit);
            mapInfo.InitScore();
            // Waits one frame before unpausing and hiding the load screen.
            yield return null;

            Time.timeScale = 1;

            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.GameStart, 1);

            Default.LoadLevel.Hide();

            IsInitialized = true;
        }

        private void OnDestroy()
        {
            // Prefs are saved when this scene object is destroyed.
            Dordevel.SavePrefs.Save();
        }
    }
}
