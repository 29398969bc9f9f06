/*
 * Checks start-up behaviour end to end. Each test runs the game through GameRun with a typed
 * script and searches the console text for scene loads, click answers and logged events. Tests
 * that share a data directory across runs check what was saved. One test serves config sheets from
 * a local HTTP server, reached through an environment entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 1-4, 7, 31, 32 run from the start as a player runs them: a child process with typed commands.
public class StartTests
{
    // Boot, then the tutorial's own complete button, which opens the hangar.
    const string ToHangar = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\n";

    /// <summary>
    /// Searches for each part at or after the place where the previous part started, so the parts
    /// must appear in order; an identical next part can match the same place.
    /// </summary>
    static void InOrder(string output, params string[] parts)
    {
        int at = 0;
        foreach (var part in parts)
            Assert.True((at = output.IndexOf(part, at, StringComparison.Ordinal)) >= 0, $"'{part}' not found in order in:\n{output}");
    }

    [Fact] // job 1
    public void BootOpensTutorialFirstThenHangar()
    {
        var dir = GameRun.NewDataDir();
        var first = GameRun.Run(ToHangar, dir);
        // The first run in a new data directory goes through the tutorial. The second run in the
        // same directory skips it, which shows that finishing the tutorial was saved.
        InOrder(first, "Scene loaded: Boot", "Scene loaded: Tutorial_scene", "Scene loaded: Menu_scene");
        var second = GameRun.Run("wait 3", dir);
        Assert.Contains("Scene loaded: Menu_scene", second);
        Assert.DoesNotContain("Tutorial_scene", second);
    }

    [Fact] // job 2 (a failed fetch: every other test boots with the sheets unreachable)
    public void ConfigSheetsReplaceTheAssetValues()
    {
        // Weapons, units (with a published sheet's CRLF line ends) and unit levels.
        using var server = GameRun.ServeSheets(q => q.Contains("gid=1029475680") ? "Experience\tMoney\n100\t50\n250\t120\n777\t300\n"
            : q.Contains("gid=1977167146") ? "1\tMoveSpeed\r\nGuardian\t7\r\n"
            : q.Contains("gid=736101548") ? "1\tRange\n0\t21\n" : null, out var port);
        // GameRun's own override points at a closed port, and this entry replaces it with the
        // local server. GetLevel 3 is expected to read the level sheet's third row, 777 and 300.
        var output = GameRun.Run("wait 3\nclick Data.UnitsInfo.GetLevel 3\nclick Data.WeaponList.GetWeapon 0\nclick Data.UnitsInfo.GetUnit Guardian",
            env: new Dictionary<string, string> { ["WEB_HOST_OVERRIDE"] = $"http://127.0.0.1:{port}" });
        Assert.Contains("Scene loaded: Tutorial_scene", output);
        Assert.Matches("Result: .*Experience=777.*Value=300", output);
        Assert.Matches("Result: .*Name=cannon,.* Range=21,", output);
        // The \b keeps 7 from matching a longer number, and the comma does the same for 21.
        Assert.Matches("Result: .*Name=Guardian,.* MoveSpeed=7\\b", output);
    }

    [Fact] // job 3
    public void ProgressIsSavedAndAnUnreadableSaveStartsFresh()
    {
        var dir = GameRun.NewDataDir();
        // Sets the name through the input field and its edit-end handler, then waits a second
        // before the script ends.
        GameRun.Run(ToHangar + "click UnityEngine.UI.InputField.set_text Commander\nclick Hangar.NameEdit.OnEditEnd\nwait 1", dir);
        var next = GameRun.Run("wait 3\nclick PlayerInfo.PlayerStatistics.Name", dir);
        Assert.Contains("Scene loaded: Menu_scene", next);
        Assert.Contains("Result: Commander", next);

        var prefs = Path.Combine(dir, "PlayerPrefs.json");
        // Overwrites every run of 32 or more hex digits in the saved prefs. The next boot must
        // then start again at the tutorial, without the name.
        File.WriteAllText(prefs, Regex.Replace(File.ReadAllText(prefs), "[0-9A-Fa-f]{32,}", "deadbeef"));
        var fresh = GameRun.Run("wait 3\nclick PlayerInfo.PlayerStatistics.Name", dir);
        Assert.Contains("Scene loaded: Tutorial_scene", fresh);
        Assert.DoesNotContain("Result: Commander", fresh);
    }

    [Fact] // job 4
    public void MusicLoopsClipsPlayByNameAndLevelsStay()
    {
        var dir = GameRun.NewDataDir();
        // Reads the music source after 5 s in the hangar, then plays a click sound and switches
        // music off in settings.
        var hangar = GameRun.Run(ToHangar + "wait 5\nclick Dordevel.SoundManager.MusicSource\nclick Dordevel.SoundManager.Play ButtonClick\n" +
                                 "click Hangar.RightBar.Settings\nwait 1\nclick Hangar.SettingsWindow.Music False", dir);
        // The lookaheads accept isPlaying and loop in either order before the clip name.
        Assert.Matches("Result: AudioSource (?=.*isPlaying=True)(?=.*loop=True).*clip=SampleArtist_-_Unreached", hangar);
        Assert.Matches("Result: AudioSource (?=.*isPlaying=True).*clip=ButtonClick", hangar);
        var next = GameRun.Run("wait 3\nclick Dordevel.SoundManager.GetMusicLevel\nclick Dordevel.SoundManager.GetSoundLevel", dir);
        // Music level 0 and sound level 1 must be the next two answers.
        Assert.Matches("Result: 0\\s+Result: 1", next);
    }

    [Fact] // job 7
    public void TutorialStagesRunInOrderThenTheHangarOpens()
    {
        const string fire = "click Game.UI.InputWeapon.OnPointerDown 1160 130\nclick Game.UI.InputWeapon.OnPointerUp 1160 130\n";
        const string hint = "click Dordevel.LocalizeText.ID\n";
        // Each hint probe reads the current localized text ID. The steps are: moving up for 4 s,
        // one fire press at the highlight's point, four more presses at 1.5 s intervals, then a
        // press at (980, 90), each followed by the next stage's hint.
        var output = GameRun.Run("wait 3\n" + hint + "axis Vertical 1\nwait 4\naxis Vertical 0\n" + hint +
                                 "click Game.TutorialHighlight.transform.position\n" + fire + "wait 1\n" + hint +
                                 string.Concat(Enumerable.Repeat(fire + "wait 1.5\n", 4)) + "wait 2\n" + hint +
                                 "click Game.UI.InputWeapon.OnPointerDown 980 90\nclick Game.UI.InputWeapon.OnPointerUp 980 90\nwait 2\n" + hint +
                                 "click Game.TutorialIntroController.Complete\nwait 2");
        InOrder(output, "logEvent tutorial_intro_start", "Result: tutorial_intro_move", "tutorial_intro_move_finished",
            "Result: tutorial_intro_shoot", "Result: (1160.00, 130.00", "tutorial_intro_shoot_finished", "Result: tutorial_intro_targets", "tutorial_intro_targets_finished",
            "Result: tutorial_intro_ability", "logEvent tutorial_intro_finish", "Result: tutorial_intro_complete", "Scene loaded: Menu_scene");
    }

    [Fact] // job 31
    public void ProfileHasAGeneratedNameStatisticsAndLevelFromExperience()
    {
        var dir = GameRun.NewDataDir();
        var first = GameRun.Run(ToHangar + "click PlayerInfo.PlayerStatistics.Name\nclick PlayerInfo.PlayerStatistics.Get GameStart\n" +
                                "click PlayerInfo.PlayerLevel.Level\nclick PlayerInfo.Money.Add Experience 300\nclick PlayerInfo.PlayerLevel.Level", dir);
        // The first Result line is the generated name.
        var name = Regex.Match(first, "Result: (\\S+)").Groups[1].Value;
        // The game-start count is 1 and the level is 1, then the level is 3 after 300 experience.
        Assert.Matches("Result: 1\\s+Result: 1\\s+Result: 3\\s", first);
        var next = GameRun.Run("wait 3\nclick PlayerInfo.PlayerStatistics.Name", dir);
        Assert.Contains("Result: " + name, next);
        // The second boot reports session 2 together with the saved level and start count.
        Assert.Contains("setUserProperties {session=2, level=3, game_start=1,", next);
    }

    [Fact] // job 32
    public void AnalyticsEventsReachAmplitudeWithTheirProperties()
    {
        var output = GameRun.Run(ToHangar + "click Hangar.UnitRotation.OnPointerClick");
        // Events reach the log with an "Amplitude:" prefix before logEvent.
        Assert.Contains("Amplitude: logEvent tutorial_intro_start", output);
        Assert.Contains("Amplitude: logEvent units_click {from=camera}", output);
    }
}
