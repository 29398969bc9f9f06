/*
 * Runs the battle scenes in this process and checks their rules by calling the game code directly.
 * Each test calls Battle to load a scene with a new data directory and strips the AI from every
 * unit except the player. The test then moves, hits and shoots units itself and advances time with
 * EngineLoop.Run before checking UI objects, map state or captured logs. Player, Team and Enemy
 * read GameInfo again on every access, so they follow the last scene loaded. Printed captures
 * console output, and BattleUnitsRuleTests uses it too.
 */
using System.Linq;
using Game.UI;
using Game.Unit;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// Respawn, cover, the mode rules, the tutorial, health bars and a bot's choice, in a scene of the start loaded in
/// this process; the bots lose their AI after set-up so that only the test moves, hits and kills.
[Collection("Engine")]
public class BattleModesRuleTests
{
    static UnitObject Player => GameInfo.PlayerUnit;
    static int Team => Player.UnitController.Team;
    /// <summary>
    /// First throws if no unit of another team exists. Otherwise it picks the earliest such unit in
    /// GameInfo.Units, so repeated calls return the same unit while that list is unchanged.
    /// </summary>
    static UnitObject Enemy => GameInfo.Units.First(u => u.UnitController.Team != Team);

    static void Battle(string scene)
    {
        System.Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", GameRun.NewDataDir());
        EngineLoop.Reset();
        Example.Scenes.Register();
        SceneManager.LoadScene(scene);
        EngineLoop.Run(0.1f);
        // The first 0.1 s run lets the scene create and start its units before their AI is taken
        // away. The second run gives the removal a frame to take effect.
        foreach (var u in GameInfo.Units.Where(u => u != Player))
        {
            Object.Destroy(u.GetComponent<AI.TankDuelist2>());
            // With the component gone and the controller cleared, the bots stand still, so only
            // the test's own calls move, shoot or hurt them.
            u.UnitController.SetControl(null);
        }
        EngineLoop.Run(0.1f);
    }

    /// What the run printed (Debug.Log and caught exceptions go to the console).
    internal static string Printed(System.Action run)
    {
        // Console.Out is restored in finally, so the capture ends even if run throws, and the
        // exception still reaches the test.
        var (old, log) = (System.Console.Out, new System.IO.StringWriter());
        System.Console.SetOut(log);
        try { run(); }
        finally { System.Console.SetOut(old); }
        return log.ToString();
    }

    [Fact] // job 7
    public void AShotFiredInAnEarlierStageDoesNotCompleteTheStageThatAsksForIt()
    {
        Battle("Tutorial_scene");
        string Hint() => Object.FindObjectOfType<Dordevel.LocalizeText>().ID;
        // This shot is fired before the player reaches the move stage's trigger, so it must not
        // count toward the shoot stage that comes after.
        Player.WeaponController.Shoot(Weapon.Purpose.Basic, Vector3.forward);
        Player.transform.position = Vector3.zero; // the move stage's trigger
        EngineLoop.Run(0.5f);
        Assert.Equal("tutorial_intro_shoot", Hint());
        // The stage advances to the targets hint only after a shot fired while the shoot hint is
        // showing.
        Player.WeaponController.Shoot(Weapon.Purpose.Basic, Vector3.forward);
        EngineLoop.Run(0.5f);
        Assert.Equal("tutorial_intro_targets", Hint());
    }

    [Fact] // job 23
    public void BotAtLowHealthAttacksALoneWeakerEnemy()
    {
        Battle("FirstLevel");
        var (bot, enemy) = (GameInfo.Units.First(u => u != Player && u.UnitController.Team == Team), Enemy);
        bot.transform.position = new Vector3(0, 0, 60); // far from the pickups and the other enemies
        enemy.transform.position = new Vector3(0, 0, 70);
        // Taking 60% of the bot's current health leaves it at 0.4 if it started at full health.
        bot.UnitController.Hit(bot.UnitController.Health * 0.6f, enemy.UnitController);
        enemy.UnitController.Hit(enemy.UnitController.Health * 0.8f, Player.UnitController);
        // Attacking the enemy at 0.2 weighs sqrt((0.4 - 0.2) / 0.4), above holding ground (0.6 with two whole teammates).
        var log = Printed(() =>
        {
            // The AI is added only inside Printed, so its state log for the next second is
            // captured and can be searched for the bot's name.
            bot.gameObject.AddComponent<AI.TankDuelist2>().Init(bot, Object.FindObjectOfType<MapInfo>());
            EngineLoop.Run(1);
        });
        Assert.Contains(bot.UnitController.Name + " is AggressiveAttack", log);
    }

    [Fact] // job 29
    public void EveryAllyGetsAHealthBarPastTheFirstFifteenAndABarShownAgainTakesEachHitOnce()
    {
        Battle("FirstLevel");
        // Fourteen extra Medic allies are placed at z = -40, 3 units apart, from x = -20 (i = 0)
        // to x = 19 (i = 13).
        for (int i = 0; i < 14; i++)
        {
            var u = UnitObject.Create("Ally" + i, Data.UnitsInfo.GetUnit("Medic"), 1);
            u.UnitController.SetTeam(Team);
            u.UnitController.SetName(u.name);
            GameInfo.AddUnit(u);
            u.transform.position = new Vector3(3 * i - 20, 0, -40);
            u.UnitController.Init();
        }
        EngineLoop.Run(0.3f);
        // Every unit, including the player and the enemies, must have an active bar.
        Assert.Equal(GameInfo.Units.Count, Object.FindObjectsOfType<HealthBar>().Count(b => b.Active));

        // Passing true to GetComponentsInChildren includes inactive bars, so this finds a spare
        // bar from the controller's pool and drives it directly.
        var bar = Object.FindObjectOfType<HealthBarsController>().GetComponentsInChildren<HealthBar>(true).First(b => !b.Active);
        var text = bar.transform.Find("damageText").GetComponent<Text>();
        var (enemy, other) = (Enemy.UnitController, GameInfo.Units.Last(u => u.UnitController.Team != Team).UnitController);
        bar.Show(enemy, null, Color.red);
        bar.Hide();
        // After show, hide and show again, a single 10-point hit must display -10 exactly once.
        bar.Show(enemy, null, Color.red);
        enemy.Hit(10, Player.UnitController);
        Assert.Equal("-10", text.text);
        EngineLoop.Run(1);
        // Moving the bar to another enemy must detach it from the first: after hits of 5 on other
        // and 7 on enemy, the text reads -5.
        bar.Show(other, null, Color.red);
        other.Hit(5, Player.UnitController);
        enemy.Hit(7, Player.UnitController);
        Assert.Equal("-5", text.text);
    }

    [Fact] // job 27
    public void DeathAndKillMessagesNameTheOtherTankWhichExplodesWhereItDiedAndComesBackWholeAtItsPointAfterTheDelay()
    {
        Battle("FirstLevel");
        var p = Player.UnitController;
        var spawn = Player.transform.position;
        // Moving the player off its spawn lets the test tell the death place (12, 0, 3) from the
        // respawn point recorded above.
        Player.transform.position = new Vector3(12, 0, 3);
        // Health + 1 is one point past lethal. The enemy is the killer, so the death message
        // should name it.
        p.Hit(p.Health + 1, Enemy.UnitController);
        // The player then kills the enemy, so the kill message names the enemy as well; both texts
        // show the name upper-cased.
        Enemy.UnitController.Hit(100000, p);
        EngineLoop.Run(0.1f);
        Assert.Contains(Enemy.UnitController.Name.ToUpper(), Object.FindObjectOfType<DeathMessage>().GetComponentInChildren<Text>().text);
        Assert.Contains(Enemy.UnitController.Name.ToUpper(), Object.FindObjectOfType<KillMessage>().GetComponentInChildren<Text>().text);
        Assert.Contains(Object.FindObjectsOfType<Explosion>(), e => (e.transform.position - new Vector3(12, 0, 3)).magnitude < 0.1f);

        // Counting the earlier 0.1 s, this stops 0.2 s before RespDelay, so the player is still
        // dead. The next 0.4 s run ends 0.2 s past it.
        EngineLoop.Run(GameInfo.RespDelay - 0.3f);
        Assert.False(p.IsAlive);
        Assert.NotNull(Object.FindObjectOfType<DeathMessage>());
        EngineLoop.Run(0.4f);
        Assert.True(p.IsAlive && p.IsActive);
        Assert.Equal(1f, p.HealthAmount);
        Assert.True((Player.transform.position - spawn).magnitude < 0.5f, Player.transform.position.ToString());
        EngineLoop.Run(1);
        // The death message is gone within a second of the respawn.
        Assert.Null(Object.FindObjectOfType<DeathMessage>());
    }

    [Fact] // job 28
    public void UnitInABushIsHiddenUntilItIsHitOrShootsOrAnEnemyComesClose()
    {
        Battle("FirstLevel");
        var enemy = Enemy;
        var bush = GameObject.Find("Bush0").transform.position;
        enemy.transform.position = bush;
        EngineLoop.Run(0.5f);
        // Seen checks the player's team's visibility list. Drawn needs every renderer enabled, so
        // hidden means both are false.
        bool Seen() => VisibilityController.GetTeamVisible(Team).Contains(enemy);
        bool Drawn() => enemy.GetComponentsInChildren<Renderer>().All(r => r.enabled);
        Assert.False(Seen() || Drawn());

        enemy.UnitController.Hit(1, Player.UnitController);
        EngineLoop.Run(0.3f);
        Assert.True(Seen() && Drawn());
        // At 3.5 s after the hit, the enemy is hidden again.
        EngineLoop.Run(3.2f);
        Assert.False(Seen());

        enemy.WeaponController.Shoot(Weapon.Purpose.Basic, Vector3.forward);
        EngineLoop.Run(0.3f);
        Assert.True(Seen());
        // After the basic weapon's InvisibleDelay plus one second, the enemy is hidden again.
        EngineLoop.Run(enemy.GetWeapon(Weapon.Purpose.Basic).InvisibleDelay + 1);
        Assert.False(Seen());

        // With the player 3.5 units from the bush, the enemy is revealed without any hit or shot.
        Player.transform.position = bush + new Vector3(3.5f, 0, 0);
        EngineLoop.Run(0.3f);
        Assert.True(Seen() && Drawn());
    }

    [Fact] // job 22
    public void PointIsTakenAfterTheDisputeTimeAndWonAtTheHoldTimeOnceOvertimeEnds()
    {
        Battle("PointLevel");
        var map = Object.FindObjectOfType<MapInfoPoint>();
        var point = map.HoldPoint.transform.position;
        Player.transform.position = point;
        // At 9.5 s the point holds one unit of the team but is still uncontrolled (-1). One more
        // second passes the dispute time.
        EngineLoop.Run(9.5f);
        Assert.Equal(1, map.TeamsOnPoint[Team]);
        Assert.Equal(-1, map.PointControlled);
        EngineLoop.Run(1);
        Assert.Equal(Team, map.PointControlled);

        // An enemy on the point does not take it away while the player stays; control is unchanged
        // 30 s later.
        Enemy.transform.position = point + new Vector3(1, 0, 1);
        EngineLoop.Run(30);
        Assert.Equal(Team, map.PointControlled);
        EngineLoop.Run(65);
        // Because the enemy is still contesting, the team stops at 90 with the other team at 0,
        // the overtime label is on and no game-over window appears. Indexing with 1 - Team assumes
        // teams 0 and 1.
        Assert.Equal(90, map.TeamScore[Team]);
        Assert.Equal(0, map.TeamScore[1 - Team]);
        Assert.True(Object.FindObjectOfType<PointScoreCounter>().transform.Find("overtimeLabel").gameObject.activeSelf);
        Assert.Null(Object.FindObjectOfType<GameOverWindow>());

        // Moving the enemy 20 units off the point ends the contest, and within 0.2 s the window
        // shows the win title.
        Enemy.transform.position = point + new Vector3(20, 0, 0);
        EngineLoop.Run(0.2f);
        Assert.True(Object.FindObjectOfType<GameOverWindow>().transform.Find("winTitle").gameObject.activeSelf);
    }

    [Fact] // job 21
    public void CarriedCrystalScoresForTheTeamAndDropsWhenItsCarrierDies()
    {
        Battle("CrystalsLevel");
        var map = Object.FindObjectOfType<MapInfoCrystals>();
        // After 21.5 s one crystal is out; Single fails if there are none or several.
        EngineLoop.Run(21.5f);
        var crystal = map.Crystals.Single();
        Player.transform.position = crystal.transform.position;
        // Driving onto the crystal picks it up: the map list empties, the carrier holds 1, the
        // team score is 1 and the unit's extra info shows 1.
        EngineLoop.Run(0.2f);
        Assert.Empty(map.Crystals);
        Assert.Equal(1, map.UnitsWithCrystals[Player.UnitController]);
        Assert.Equal(1, map.TeamScore[Team]);
        Assert.Equal("1", Player.UnitController.AdditionInfo.Value);

        Player.UnitController.Hit(100000, Enemy.UnitController);
        // The carrier's death takes its crystal off the team score and clears its extra info. The
        // crystal drops within 5 units of where the carrier died.
        EngineLoop.Run(1.5f);
        Assert.Equal(0, map.TeamScore[Team]);
        Assert.Null(Player.UnitController.AdditionInfo);
        Assert.True((map.Crystals.Single().transform.position - Player.transform.position).magnitude < 5);
    }
}
