using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 6, 20, 21 and 29-30 run from the start: boot, the tutorial's complete button, a map, the hangar's battle button,
/// a whole match, the game-over window and the reward screen, and the hangar again.
public class BattleModesTests
{
    /// The host seeds UnityEngine.Random with it, so a run plays the same match each time.
    internal static readonly Dictionary<string, string> Seed = new Dictionary<string, string> { ["RANDOM_SEED"] = "2" };

    const string ToHangar = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\n";

    static string Battle(int map) => ToHangar + "click Hangar.HangarScreen.Maps\nwait 1\n" +
                                     $"click Hangar.MapsScreen.MapField#{map}.Select\nwait 1\nclick Game.LoadParams.MapId\n" +
                                     "click Hangar.HangarScreen.Battle\nwait 3\n";

    /// What each `click` printed, in order; no active loading screen or game-over window gives null.
    static string[] Results(string output) => Regex.Matches(output, @"^(?:Result: (.*)|Error: no active (?:Default\.LoadLevel|Game\.UI\.GameOverWindow))$", RegexOptions.Multiline)
        .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Trim() : null).ToArray();

    static float[] Numbers(string list) => Regex.Matches(list, @"-?[\d.]+").Select(m => float.Parse(m.Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

    /// The battle_over event: whether the player's team won, and the experience it granted.
    static (bool won, int exp, string map) Over(string output)
    {
        var m = Regex.Match(output, @"logEvent battle_over \{state=(\w+),.* exp=(\d+),.* map=(\w+),");
        Assert.True(m.Success, output);
        return (m.Groups[1].Value == "won", int.Parse(m.Groups[2].Value), m.Groups[3].Value);
    }

    [Fact] // jobs 6, 20, 29, 30
    public void DeathmatchLoadsBehindTheLoadingScreenEndsOnTimeGrantsExperienceAndACaseOnAWinThenTheHangarWorks()
    {
        const string loading = "wait 0.04\nclick Default.LoadLevel.isActiveAndEnabled\nclick Default.Utils.SlicedProgressBar.fillAmount\n";
        const string counter = "click Game.UI.ScoreCounter.";
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Battle\n" + loading + "wait 3\nclick Default.LoadLevel.isActiveAndEnabled\n" +
                                 "click Game.GameInfo.PlayerUnit.UnitController.Team\nclick Game.GameInfo.PlayerUnit.transform.position\n" +
                                 "click UnityEngine.Camera.main.transform.position\nclick Game.AI.TankDuelist2#4.isActiveAndEnabled\n" +
                                 $"{counter}isActiveAndEnabled\nclick Game.UI.HealthBar#2.isActiveAndEnabled\n" +
                                 "click Game.UI.PlayerReloadBar.isActiveAndEnabled\nclick Game.UI.InputWeapon.isActiveAndEnabled\n" +
                                 $"{counter}timeText.text\nwait 146\nclick Game.UI.GameOverWindow.isActiveAndEnabled\nwait 4\n" +
                                 $"{counter}leftText.text\n{counter}rightText.text\nclick Game.UI.GameOverWindow.Hangar\nwait 3\n" +
                                 "click Game.UI.BattleReward.Click\n" + loading + "wait 1\nclick Game.UI.BattleReward.Click\n" + loading + "wait 5\n" +
                                 "click Default.LoadLevel.isActiveAndEnabled\nclick PlayerInfo.PlayerCases.CaseCount\nclick PlayerInfo.Money.Get Experience\n" +
                                 "click Hangar.HangarScreen.Maps\nwait 1\nclick Hangar.MapsScreen.MapsScreen.isActiveAndEnabled", env: Seed);
        Assert.Matches("Scene loaded: FirstLevel[\\s\\S]*Scene loaded: Menu_scene", output);
        Assert.Matches("battle_started \\{load_time=[\\d.]+, map=map_polygon\\}", output);
        var r = Results(output);
        Assert.Equal(25, r.Length);
        // Job 6: the loading screen shows with an empty bar, is gone once the battle is ready, shows again part-filled
        // on the way back (the reward window takes one tap, or two after a win) and is gone in the hangar.
        Assert.Equal(new[] { "True", "0", null }, r[2..5]);
        Assert.Contains(new[] { r[17], r[19] }, x => x == "True");
        Assert.InRange(float.Parse(r[17] == "True" ? r[18] : r[20], System.Globalization.CultureInfo.InvariantCulture), 0.01f, 0.99f);
        Assert.Null(r[21]);

        var (team, player, camera) = (int.Parse(r[5]), Numbers(r[6]), Numbers(r[7]));
        Assert.True(team == 0 ? player[2] < -15 : player[2] > 15, r[6]); // at a point of its team's side
        Assert.Equal(16, camera[1], 1);
        Assert.Equal(10, Distance(camera, player), 1);
        Assert.All(r[8..13], x => Assert.Equal("True", x));
        // Jobs 20, 29: 150 s a round; the counters show each team's kills, which the result goes by (a kill may
        // still land while the game slows to a stop after the end).
        Assert.Equal("2:28", r[13]);
        Assert.Null(r[14]);
        var (won, exp, map) = Over(output);
        Assert.Equal("map_polygon", map);
        var score = Regex.Match(output, @"team_score=(\d+), enemy_score=(\d+)");
        Assert.InRange(int.Parse(r[15]) - int.Parse(score.Groups[1].Value), 0, 2);
        Assert.InRange(int.Parse(r[16]) - int.Parse(score.Groups[2].Value), 0, 2);
        Assert.Equal(won, int.Parse(score.Groups[1].Value) > int.Parse(score.Groups[2].Value));
        Assert.Equal(int.Parse(r[0]) + (won ? 1 : 0), int.Parse(r[22]));
        Assert.Equal(int.Parse(r[1]) + exp, int.Parse(r[23]));
        Assert.Equal("True", r[24]);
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
}
