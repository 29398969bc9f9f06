using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 23-26 run from the start: boot, the tutorial's complete button, the hangar's battle button (a TDM map).
public class BattleUnitsTests
{
    const string ToBattle = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\nclick Hangar.HangarScreen.Battle\n";
    const string Stats = "click Game.GameInfo.PlayerUnit.name\nclick Game.GameInfo.Units\nclick Game.GameInfo.Shots.Values\n";
    // The weapon buttons of UI/InputWeapon, in screen pixels.
    const string Basic = " 1160 130\n", Ultimate = " 1180 320\n";
    static readonly System.Collections.Generic.Dictionary<string, string> Seed = BattleModesTests.Seed;

    static string Repeat(int n, string s) => string.Concat(Enumerable.Repeat(s, n));

    static string Tap(string at) => "click Game.UI.InputWeapon.OnPointerDown" + at + "click Game.UI.InputWeapon.OnPointerUp" + at;

    /// What each `click` printed, in order; a null member of the chain gives null.
    static string[] Results(string output) => Regex.Matches(output, "^(?:Result: (.*)|Error: .* is null in .*)$", RegexOptions.Multiline)
        .Select(m => m.Groups[1].Success ? m.Groups[1].Value.Trim() : null).ToArray();

    static string[] Items(string list) => list.Trim('[', ']').Split(", ");

    static float[] Numbers(string list) => Items(list).Select(s => float.Parse(s.Trim('(', ')'), CultureInfo.InvariantCulture)).ToArray();

    /// The player's entry in a per-unit list printed after `Stats`.
    static float Player(string[] r, int stats, string list) => Numbers(list)[Array.IndexOf(Items(r[stats + 1]), r[stats])];

    [Fact] // job 23
    public void BotsFindEnemiesShootHitAndKillWhileThePlayerWaits()
    {
        var r = Results(GameRun.Run(ToBattle + "wait 45\n" + Stats + "click Game.GameInfo.Hits.Values\nclick Game.GameInfo.Kills.Values", env: Seed));
        Assert.Equal(5, r.Length);
        Assert.Equal(0, Player(r, 0, r[2]));
        Assert.True(Numbers(r[2]).Sum() > 0 && Numbers(r[3]).Sum() > 0 && Numbers(r[4]).Sum() > 0, string.Join("\n", r));
    }

    [Fact] // job 24
    public void AxesAndJoystickMoveTheTankATapFiresADragAimsAndTheNearestEnemyIsTargeted()
    {
        var pos = "click Game.GameInfo.PlayerUnit.transform.position\n";
        var target = "click Game.GameInfo.PlayerUnit.WeaponController.Target.name\n";
        // 2.6 s up from the spawn point toward the map centre.
        var output = GameRun.Run(ToBattle + "wait 0.3\n" + pos + "axis Vertical 1\nwait 2.6\naxis Vertical 0\n" + pos +
            Tap(Basic) + "wait 0.3\n" +
            "click Game.UI.InputMove.OnPointerDown 200 200\nclick Game.UI.InputMove.OnDrag 300 200 100 0\nwait 1\nclick Game.UI.InputMove.OnPointerUp 300 200\n" + pos +
            "click Game.UI.InputWeapon.OnPointerDown" + Basic + "wait 0.2\nclick Game.UI.InputWeapon.OnDrag 900 130 -260 0\nwait 0.5\n" +
            "click Game.GameInfo.PlayerUnit.WeaponController.AimDirection\nclick Game.UI.AimArea.transform.forward\nclick Game.UI.InputWeapon.OnPointerUp 900 130\n" +
            Stats + "click Game.TeamsInfo.Teams\n" + Repeat(8, "wait 3\n" + target), env: Seed);
        var r = Results(output);
        Assert.True(r.Length == 17, output);
        float[] p0 = Numbers(r[0]), p1 = Numbers(r[1]), p2 = Numbers(r[2]), aim = Numbers(r[3]), arc = Numbers(r[4]);
        // Up on the axis drives toward the map centre, right on the stick sideways; the drag aims sideways.
        Assert.True(Math.Abs(p0[2]) - Math.Abs(p1[2]) > 5, r[0] + " " + r[1]);
        Assert.True(Math.Abs(p2[0] - p1[0]) > 2, r[1] + " " + r[2]);
        Assert.True(Math.Abs(aim[0]) > 2 * Math.Abs(aim[2]), r[3]);
        Assert.True(aim[0] * arc[0] + aim[2] * arc[2] > 0.99f * Math.Sqrt(aim[0] * aim[0] + aim[2] * aim[2]), r[3] + " " + r[4]);
        Assert.Equal(2, Player(r, 5, r[7])); // the tap's shot and the aimed one
        // Every target picked is a unit of the other team.
        var enemies = Regex.Split(r[8], "\\], \\[").First(team => !team.Contains("Name=" + r[5] + ","));
        var targets = r.Skip(9).Where(t => t != null).ToArray();
        Assert.NotEmpty(targets);
        Assert.All(targets, t => Assert.Contains("Name=" + t + ",", enemies));
    }

    [Fact] // job 25
    public void TappingFiresAtTheTargetHitsAreCountedAndTheDamageChargesTheUltimate()
    {
        var ult = "click Game.GameInfo.PlayerUnit.WeaponController.GetCooldown Ultimate\n";
        var r = Results(GameRun.Run(ToBattle + "wait 1\naxis Vertical 1\nwait 2\naxis Vertical 0\n" + Repeat(40, Tap(Basic) + "wait 1\n") +
            Stats + "click Game.GameInfo.Hits.Values\nclick Game.GameInfo.DamageDone.Values\n" + ult +
            Repeat(3, Tap(Ultimate) + "wait 3\n") + ult + "click Game.GameInfo.Shots.Values", env: Seed));
        Assert.Equal(8, r.Length);
        float shots = Player(r, 0, r[2]), damage = Player(r, 0, r[4]);
        Assert.True(shots >= 10 && Player(r, 0, r[3]) > 0 && damage >= 100, string.Join("\n", r));
        // The ultimate charges only from damage dealt, 0.01 of a charge per point (barrage, WeaponList), up to 1.
        Assert.Equal(1, float.Parse(r[5], CultureInfo.InvariantCulture));
        // The first tap that finds the player alive fires it; the others find it empty.
        Assert.Equal(shots + 1, Player(r, 0, r[7]));
        Assert.Equal(0, float.Parse(r[6], CultureInfo.InvariantCulture));
    }

    [Fact] // job 26
    public void PickupsAreTakenAndTheirPlacesRefillAfterTheDelay()
    {
        var sample = string.Concat(Enumerable.Range(0, 3).Select(i => $"click Game.CollectablePlace#{i}.Object.gameObject.activeSelf\n"));
        var r = Results(GameRun.Run(ToBattle + "wait 0.1\n" + Repeat(60, sample + "wait 1\n"), env: Seed));
        Assert.Equal(180, r.Length);
        bool refilled = false;
        for (int place = 0; place < 3; place++)
        {
            // T = shown, F = taken; a place is hidden for its respDelay (15 s) before it shows again.
            var seq = string.Concat(r.Where((_, i) => i % 3 == place).Select(v => v == "True" ? "T" : "F"));
            foreach (Match hidden in Regex.Matches(seq, "F+(?=T)"))
            {
                refilled = true;
                if (hidden.Index > 0)
                    Assert.True(hidden.Length >= 14, seq);
            }
        }
        Assert.True(refilled);
    }
}
