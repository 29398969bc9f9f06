using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 20-22, 27 and 29-30 run from the start: boot, the tutorial's complete button, a map, the hangar's battle button,
/// a whole match, the game-over window and the reward screen, and the hangar again.
public class BattleModesTests
{
    /// The host seeds UnityEngine.Random with it, so a run plays the same match each time.
    internal static readonly Dictionary<string, string> Seed = new Dictionary<string, string> { ["RANDOM_SEED"] = "2" };

    const string ToHangar = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\n";

    static string Battle(int map) => ToHangar + "click Hangar.HangarScreen.Maps\nwait 1\n" +
                                     $"click Hangar.MapsScreen.MapField#{map}.Select\nwait 1\nclick Game.LoadParams.MapId\n" +
                                     "click Hangar.HangarScreen.Battle\nwait 3\n";

    /// What each `click` printed, in order; no active death message gives null.
    static string[] Results(string output) => Regex.Matches(output, @"^(?:Result: (.*)|Error: no active Game\.UI\.DeathMessage)$", RegexOptions.Multiline)
        .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Trim() : null).ToArray();

    static float[] Numbers(string list) => Regex.Matches(list, @"-?[\d.]+").Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    /// The battle_over event: whether the player's team won, and the experience it granted.
    static (bool won, int exp, string map) Over(string output)
    {
        var m = Regex.Match(output, @"logEvent battle_over \{state=(\w+),.* exp=(\d+),.* map=(\w+),");
        Assert.True(m.Success, output);
        return (m.Groups[1].Value == "won", int.Parse(m.Groups[2].Value), m.Groups[3].Value);
    }

    [Fact] // jobs 20, 27, 29, 30
    public void DeathmatchRoundEndsOnTimeGrantsExperienceAndACaseOnAWinThenTheHangarWorks()
    {
        // The player drives to the map centre and stays; each second: alive, where, the death message.
        const int samples = 140;
        var sample = "wait 1\nclick Game.GameInfo.PlayerUnit.UnitController.IsAlive\nclick Game.GameInfo.PlayerUnit.transform.position\n" +
                     "click Game.UI.DeathMessage.isActiveAndEnabled\n";
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Battle\nwait 3\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.GameInfo.PlayerUnit.transform.position\n" +
                                 "click UnityEngine.Camera.main.transform.position\nclick Game.AI.TankDuelist2#4.isActiveAndEnabled\n" +
                                 "click Game.UI.ScoreCounter.isActiveAndEnabled\nclick Game.UI.HealthBar#2.isActiveAndEnabled\n" +
                                 "click Game.UI.PlayerReloadBar.isActiveAndEnabled\nclick Game.UI.InputWeapon.isActiveAndEnabled\n" +
                                 "axis Vertical 1\nwait 5\naxis Vertical 0\n" + string.Concat(Enumerable.Repeat(sample, samples)) +
                                 "wait 5\nclick Game.UI.GameOverWindow.Hangar\nwait 1\nclick Game.UI.BattleReward.Click\nwait 1\n" +
                                 "click Game.UI.BattleReward.Click\nwait 1\nclick Game.UI.BattleReward.Click\nwait 3\n" +
                                 "click PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Maps\nwait 1\nclick Hangar.MapsScreen.MapsScreen.isActiveAndEnabled", env: Seed);
        Assert.Matches("Scene loaded: FirstLevel[\\s\\S]*Scene loaded: Menu_scene", output);
        var all = Results(output);
        Assert.Equal(13 + 3 * samples, all.Length);
        var r = all.Take(10).Concat(all.Skip(10 + 3 * samples)).ToArray();
        var (team, player, camera) = (int.Parse(r[2]), Numbers(r[3]), Numbers(r[4]));
        Assert.True(team == 0 ? player[2] < -15 : player[2] > 15, r[3]); // at a point of its team's side
        Assert.Equal(16, camera[1], 1);
        Assert.Equal(10, Distance(camera, player), 1);
        Assert.All(r.Skip(5).Take(5), x => Assert.Equal("True", x));

        // Job 27: killed away from its point, the player comes back there after the 5 s delay; the death message
        // shows while it is dead and goes once it is back.
        var alive = string.Concat(Enumerable.Range(0, samples).Select(i => all[10 + 3 * i] == "True" ? 'A' : 'D'));
        float Away(int i) => Distance(Numbers(all[11 + 3 * i]), player);
        var deaths = Regex.Matches(alive, "D+(?=A)").Where(d => d.Index > 0).ToArray();
        Assert.True(deaths.Length > 0, alive);
        Assert.True(Away(alive.IndexOf('D')) > 5, all[11 + 3 * alive.IndexOf('D')]);
        Assert.Contains(deaths, d => d.Length >= 4 && d.Length <= 6);
        foreach (var d in deaths)
        {
            int back = d.Index + d.Length;
            Assert.True(d.Length >= 4, alive);
            Assert.True(Away(back) < 0.5f, all[11 + 3 * back]);
            Assert.All(Enumerable.Range(d.Index, d.Length), i => Assert.Equal("True", all[12 + 3 * i]));
            if (back + 1 < samples && alive[back + 1] == 'A')
                Assert.Null(all[12 + 3 * (back + 1)]);
        }

        var (won, exp, map) = Over(output);
        Assert.Equal("map_polygon", map);
        var score = Regex.Match(output, @"team_score=(\d+), enemy_score=(\d+)");
        Assert.Equal(won, int.Parse(score.Groups[1].Value) > int.Parse(score.Groups[2].Value));
        Assert.Equal(int.Parse(r[0]) + (won ? 1 : 0), int.Parse(r[10]));
        Assert.Equal(int.Parse(r[1]) + exp, int.Parse(r[11]));
        Assert.Equal("True", r[12]);
    }

    static float Distance(float[] a, float[] b) => System.MathF.Sqrt((a[0] - b[0]) * (a[0] - b[0]) + (a[2] - b[2]) * (a[2] - b[2]));

    [Fact] // job 21
    public void CrystalMatchIsWonByTheTeamWithMoreCrystals()
    {
        var output = GameRun.Run(Battle(1) + "click Game.UI.CrystalScoreCounter.isActiveAndEnabled\nclick Game.GameInfo.PlayerUnit.UnitController.Team\n" +
                                 string.Concat(Enumerable.Repeat("wait 10\nclick Game.MapInfoCrystals.TeamScore\n", 60)), env: Seed);
        var r = Results(output);
        Assert.Equal(new[] { "1", "True" }, r.Take(2));
        var (won, _, map) = Over(output);
        Assert.Equal("map_crystal_mine", map);
        // A team at 10 starts the countdown (15 s), so a sample every 10 s sees it; a carrier who dies while the game
        // slows to a stop after the end can still take crystals off the final score.
        var (team, scores) = (int.Parse(r[2]), r.Skip(3).Select(Numbers).ToArray());
        Assert.True(scores.Max(s => s.Max()) >= 10, string.Join(" ", r));
        Assert.Equal(won, scores[^1][team] > scores[^1][1 - team]);
    }

    [Fact] // job 22
    public void HoldPointMatchIsWonByTheTeamThatHeldThePoint()
    {
        var output = GameRun.Run(Battle(2) + "click Game.UI.PointScoreCounter.isActiveAndEnabled\nwait 600\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.MapInfoPoint.TeamScore\n" +
                                 "click Game.MapInfoPoint.PointControlled", env: Seed);
        var r = Results(output);
        Assert.Equal(new[] { "2", "True" }, r.Take(2));
        var (won, _, map) = Over(output);
        Assert.Equal("map_hill", map);
        var (team, score, owner) = (int.Parse(r[2]), Numbers(r[3]), int.Parse(r[4]));
        Assert.Equal(90, score[owner]);
        Assert.Equal(won, owner == team);
    }
}
