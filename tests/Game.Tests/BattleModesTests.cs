using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 20-22 and 29-30 run from the start: boot, the tutorial's complete button, a map, the hangar's battle button,
/// a whole match, the game-over window and the reward screen, and the hangar again.
public class BattleModesTests
{
    const string ToHangar = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\n";

    static string Battle(int map) => ToHangar + "click Hangar.HangarScreen.Maps\nwait 1\n" +
                                     $"click Hangar.MapsScreen.MapField#{map}.Select\nwait 1\nclick Game.LoadParams.MapId\n" +
                                     "click Hangar.HangarScreen.Battle\nwait 3\n";

    static string[] Results(string output) => Regex.Matches(output, "Result: (.*)").Select(m => m.Groups[1].Value.Trim()).ToArray();

    static float[] Numbers(string list) => Regex.Matches(list, @"-?[\d.]+").Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    /// The battle_over event: whether the player's team won, and the experience it granted.
    static (bool won, int exp, string map) Over(string output)
    {
        var m = Regex.Match(output, @"logEvent battle_over \{state=(\w+),.* exp=(\d+),.* map=(\w+),");
        Assert.True(m.Success, output);
        return (m.Groups[1].Value == "won", int.Parse(m.Groups[2].Value), m.Groups[3].Value);
    }

    [Fact] // jobs 20, 29, 30
    public void DeathmatchRoundEndsOnTimeGrantsExperienceAndACaseOnAWinThenTheHangarWorks()
    {
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Battle\nwait 3\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.GameInfo.PlayerUnit.transform.position\n" +
                                 "click UnityEngine.Camera.main.transform.position\nclick Game.AI.TankDuelist2#4.isActiveAndEnabled\n" +
                                 "click Game.UI.ScoreCounter.isActiveAndEnabled\nclick Game.UI.HealthBar#2.isActiveAndEnabled\n" +
                                 "click Game.UI.PlayerReloadBar.isActiveAndEnabled\nclick Game.UI.InputWeapon.isActiveAndEnabled\n" +
                                 "wait 150\nclick Game.UI.GameOverWindow.Hangar\nwait 1\nclick Game.UI.BattleReward.Click\nwait 1\n" +
                                 "click Game.UI.BattleReward.Click\nwait 1\nclick Game.UI.BattleReward.Click\nwait 3\n" +
                                 "click PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Maps\nwait 1\nclick Hangar.MapsScreen.MapsScreen.isActiveAndEnabled");
        Assert.Matches("Scene loaded: FirstLevel(.*\\s+)*Scene loaded: Menu_scene", output);
        var r = Results(output);
        Assert.Equal(13, r.Length);
        var (team, player, camera) = (int.Parse(r[2]), Numbers(r[3]), Numbers(r[4]));
        Assert.True(team == 0 ? player[2] < -15 : player[2] > 15, r[3]); // at a point of its team's side
        Assert.Equal(16, camera[1], 1);
        Assert.Equal(10, System.MathF.Sqrt((camera[0] - player[0]) * (camera[0] - player[0]) + (camera[2] - player[2]) * (camera[2] - player[2])), 1);
        Assert.All(r.Skip(5).Take(5), x => Assert.Equal("True", x));

        var (won, exp, map) = Over(output);
        Assert.Equal("map_polygon", map);
        Assert.Equal(int.Parse(r[0]) + (won ? 1 : 0), int.Parse(r[10]));
        Assert.Equal(int.Parse(r[1]) + exp, int.Parse(r[11]));
        Assert.Equal("True", r[12]);
    }

    [Fact] // job 21
    public void CrystalMatchIsWonByTheTeamWithMoreCrystals()
    {
        var output = GameRun.Run(Battle(1) + "click Game.UI.CrystalScoreCounter.isActiveAndEnabled\nwait 600\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.MapInfoCrystals.TeamScore");
        var r = Results(output);
        Assert.Equal(new[] { "1", "True" }, r.Take(2));
        var (won, _, map) = Over(output);
        Assert.Equal("map_crystal_mine", map);
        var (team, score) = (int.Parse(r[2]), Numbers(r[3]));
        Assert.True(score.Max() >= 10, r[3]);
        Assert.Equal(won, score[team] > score[1 - team]);
    }

    [Fact] // job 22
    public void HoldPointMatchIsWonByTheTeamThatHeldThePoint()
    {
        var output = GameRun.Run(Battle(2) + "click Game.UI.PointScoreCounter.isActiveAndEnabled\nwait 600\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.MapInfoPoint.TeamScore\n" +
                                 "click Game.MapInfoPoint.PointControlled");
        var r = Results(output);
        Assert.Equal(new[] { "2", "True" }, r.Take(2));
        var (won, _, map) = Over(output);
        Assert.Equal("map_hill", map);
        var (team, score, owner) = (int.Parse(r[2]), Numbers(r[3]), int.Parse(r[4]));
        Assert.Equal(90, score[owner]);
        Assert.Equal(won, owner == team);
    }
}
