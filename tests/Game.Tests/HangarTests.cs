using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 5 and 8-19 (the screen framework and the hangar) run from the start: a child process with typed commands.
public class HangarTests
{
    // Boot, then the tutorial's own complete button, which opens the hangar.
    const string ToHangar = "wait 3\nclick Game.TutorialIntroController.Complete\nwait 3\n";

    static string Active(string type) => $"click {type}.isActiveAndEnabled\n";

    /// The answers to the probes, in order: "True" for an active object, "-" for none.
    static string Probes(string output) => string.Join(" ", Regex.Matches(output, "^(Result: True|Error: no active \\S+)", RegexOptions.Multiline)
        .Select(m => m.Value == "Result: True" ? "True" : "-"));

    static void InOrder(string output, params string[] parts)
    {
        int at = 0;
        foreach (var part in parts)
        {
            at = output.IndexOf(part, at, StringComparison.Ordinal);
            Assert.True(at >= 0, "not in order: " + part + "\n" + output);
            at += part.Length;
        }
    }

    [Fact] // job 5
    public void ExampleScreensMoveBetweenScenesAndBackClosesPopupsFirst()
    {
        var output = GameRun.Run("wait 1\nclick Dordevel.UI.MainMenuScreen.ShowPopup\nwait 1\n" + Active("Dordevel.UI.PopupExample") +
                                 "key Escape\nwait 1\n" + Active("Dordevel.UI.PopupExample") + Active("Dordevel.UI.MainMenuScreen") +
                                 Active("Dordevel.UI.SuperButton") + "click Dordevel.UI.MainMenuScreen.GoToNext\nwait 1\n" +
                                 "click Dordevel.UI.SecondScreen.GoBack\nwait 1\n" + Active("Dordevel.UI.MainMenuScreen") + Active("Dordevel.UI.SecondScreen") +
                                 "click Dordevel.UI.MainMenuScreen.ShowPopup\nwait 1\nclick Dordevel.UI.PopupExample.GoNext\nwait 1\n" +
                                 "click Dordevel.UI.SecondScreen.GoToNext\nwait 2\nclick Dordevel.UI.ThirdScreen.GoToNext\nwait 1\n" +
                                 "click Dordevel.UI.ForthScreen.GoBack\nwait 1\n" + Active("Dordevel.UI.ThirdScreen") + Active("Dordevel.UI.ForthScreen") +
                                 "click Dordevel.UI.ThirdScreen.GoToNext\nwait 1\nclick Dordevel.UI.ForthScreen.GoToNext\nwait 2\n" +
                                 Active("Dordevel.UI.MainMenuScreen") + Active("Dordevel.UI.ForthScreen"), startScene: "ExampleScene");
        Assert.Equal("True - True True True - True - True -", Probes(output));
        InOrder(output, "Scene loaded: ExampleScene2", "ForthScreen says: This is argument!", "ForthScreen says: This is argument!",
                "Scene loaded: ExampleScene\n");
    }

    [Fact] // job 8
    public void StartUpShowsTheBarsTheTankAndGrantsPendingRewards()
    {
        var output = GameRun.Run("wait 3\nclick PlayerInfo.Money.Add Experience 120\nclick Game.TutorialIntroController.Complete\nwait 3\n" +
                                 Active("Hangar.HangarScreen") + Active("Hangar.PlayerBar") + Active("Hangar.RightBar") + Active("Hangar.MoneyBar") +
                                 "click Hangar.CasePanel.CaseSlot#2.isActiveAndEnabled\nclick Hangar.HangarInfo.Unit\n" +
                                 "click Dordevel.SoundManager.MusicSource\nclick PlayerInfo.Money.Get Money");
        Assert.Equal("True True True True True", Probes(output));
        Assert.Matches("Result: UnitHangar", output);
        Assert.Matches("Result: AudioSource \\{isPlaying=True, clip=SampleArtist_-_Unreached", output);
        Assert.EndsWith("Result: 200", output.Trim());
    }

    [Fact] // job 9
    public void ChoosingATankChangesTheHangarTankAndIsSaved()
    {
        var dir = GameRun.NewDataDir();
        var output = GameRun.Run(ToHangar + "click Hangar.RightBar.Heroes\nwait 1\nclick Hangar.UnitsSelector.UnitsSelectorCell#1.Select\nwait 1\n" +
                                 "click Hangar.UnitUpgrade.PortraitFrame.Select\nwait 1\n" + Active("Hangar.HangarScreen") +
                                 Active("Hangar.UnitsSelector.UnitsSelectorScreen") + Active("Hangar.UnitUpgrade.UnitUpgradeScreen") +
                                 "click Hangar.HangarInfo.Unit.GetWeapon Ability", dir);
        Assert.Equal("True - -", Probes(output));
        Assert.Contains("logEvent unit_select {unit=Medic}", output);
        Assert.Contains("Result: Weapon {Description=healing_descr", output);
        Assert.Matches("Result: Unit .*Name=Medic", GameRun.Run("wait 3\nclick PlayerInfo.Units.SelectedUnit", dir));
    }

    [Fact] // job 10
    public void AnUpgradeTakesUnitExperienceAndMoneyAndWithoutMoneyANoteSaysSo()
    {
        // An epic case, sped up, gives one owned tank enough experience for its next level.
        const string upgradeBoth = "click Hangar.RightBar.Heroes\nwait 1\nclick Hangar.UnitsSelector.UnitsSelectorCell#0.Select\nwait 1\n" +
                                   "click Hangar.UnitUpgrade.InfoFrame.Upgrade\nclick Hangar.NotePopup.isActiveAndEnabled\nwait 0.2\nkey Escape\nwait 1\n" +
                                   "click Hangar.UnitsSelector.UnitsSelectorCell#1.Select\nwait 1\nclick Hangar.UnitUpgrade.InfoFrame.Upgrade\n" +
                                   "click Hangar.NotePopup.isActiveAndEnabled\nwait 0.2\nkey Escape\nwait 1\nkey Escape\nwait 1\n";
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerCases.AddCase 2\nclick PlayerInfo.Money.Add PremiumMoney 30\nwait 1\n" +
                                 "click Hangar.CasePanel.CaseSlot.Click\nwait 1\nclick Hangar.CasePanel.CaseBoost.Boost\nwait 1\n" +
                                 "click Hangar.CasePanel.CaseOpen.OnBackPressed\nwait 1\nclick PlayerInfo.Money.Add Money -100000\n" + upgradeBoth +
                                 "click PlayerInfo.Money.Add Money 100000\n" + upgradeBoth + "click PlayerInfo.Units.GetAllAvailable");
        Assert.Matches("^True (True -|- True) - -$", Probes(output));
        Assert.Single(Regex.Matches(output, "logEvent unit_upgrade \\{unit=\\w+, level=1\\}"));
        Assert.Matches("Result: \\[.*Level=2", output);
    }

    [Fact] // job 11
    public void ASlotCountsDownAndAReadyCaseOpensWithItsLoot()
    {
        var output = GameRun.Run(ToHangar + "click Hangar.CasePanel.CaseSlot.Click\n" + Active("Hangar.NotePopup") + "wait 0.2\nkey Space\nwait 1\n" +
                                 Active("Hangar.NotePopup") + "click PlayerInfo.PlayerCases.AddCase 0\nwait 1\nclick Hangar.CasePanel.CaseSlot.Click\n" +
                                 "wait 1\n" + Active("Hangar.CasePanel.CaseOpen") + "key Escape\nwait 60\nclick Hangar.CasePanel.CaseSlot.Click\nwait 1\n" +
                                 "click Hangar.CasePanel.CaseOpen.NextStep\nwait 1\nclick Hangar.CasePanel.CaseOpen.NextStep\nwait 5\n" +
                                 Active("Hangar.CasePanel.CaseOpen") + "click Hangar.CasePanel.CaseOpen.OnBackPressed\nwait 1\n" +
                                 Active("Hangar.CasePanel.CaseOpen") + "click PlayerInfo.Money.Get Money\nclick PlayerInfo.PlayerCases.CaseCount");
        Assert.Equal("True - True - True -", Probes(output));
        Assert.Contains("logEvent case_open {id=0}", output);
        Assert.Matches("Result: ([5-9]\\d|100)\\s+Result: 0\\s*$", output);
    }

    [Fact] // job 12
    public void ABoostWithoutEnoughCrystalsSaysSoAndWithThemOpensTheCase()
    {
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerCases.AddCase 0\nwait 1\nclick Hangar.CasePanel.CaseSlot.Click\nwait 1\n" +
                                 "click Hangar.CasePanel.CaseBoost.Boost\n" + Active("Hangar.NotePopup") + Active("Hangar.CasePanel.CaseBoost") +
                                 "wait 0.2\nkey Space\nwait 1\nclick PlayerInfo.Money.Add PremiumMoney 3\nclick Hangar.CasePanel.CaseBoost.Boost\nwait 1\n" +
                                 Active("Hangar.CasePanel.CaseBoost") + Active("Hangar.CasePanel.CaseOpen") + "click PlayerInfo.Money.Get PremiumMoney");
        Assert.Equal("True True True - True", Probes(output));
        Assert.Contains("logEvent case_open {id=0}", output);
        Assert.EndsWith("Result: 2", output.Trim());
    }

    [Fact] // job 13
    public void ALevelUpShowsTheWindowAndItsRewardOnce()
    {
        var output = GameRun.Run(ToHangar + "click PlayerInfo.Money.Add Experience 300\nclick Default.LoadLevel.Show Menu_scene\nwait 4\n" +
                                 Active("Hangar.LevelUp") + "click Hangar.LevelUp.Close\nwait 1\n" + Active("Hangar.LevelUp") +
                                 Active("Hangar.GainRewardPopup") + "click Hangar.GainRewardPopup.Click\nwait 1\n" + Active("Hangar.CasePanel.CaseOpen") +
                                 "click PlayerInfo.Money.Get Money\nclick Default.LoadLevel.Show Menu_scene\nwait 4\n" + Active("Hangar.LevelUp") +
                                 "click PlayerInfo.Money.Get Money");
        Assert.Equal("True - True True -", Probes(output));
        var coins = Regex.Matches(output, "^Result: (\\d+)", RegexOptions.Multiline).Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.Equal(2, coins.Length);
        Assert.InRange(coins[0], 300, 400); // coin,200 for level 2 and the level-3 case
        Assert.Equal(coins[0], coins[1]);
    }

    [Fact] // job 14
    public void TheRewardsTrackShowsEveryRewardAndGoesBack()
    {
        var output = GameRun.Run(ToHangar + "click Hangar.PlayerBar.ShowRewards\nwait 1\n" + Active("Hangar.LevelRewards.LevelRewards") +
                                 "click Hangar.LevelRewards.RewardPoint#8.isActiveAndEnabled\nclick Hangar.LevelRewards.RewardPoint#9.isActiveAndEnabled\n" +
                                 "key Escape\nwait 1\n" + Active("Hangar.LevelRewards.LevelRewards") + Active("Hangar.HangarScreen"));
        Assert.Equal("True True - - True", Probes(output));
        Assert.Contains("logEvent playerbar_click", output);
    }

    [Fact] // job 15
    public void MapsScreenChoosesAnOpenMapAndLockedOnesStayLocked()
    {
        var output = GameRun.Run(ToHangar + "click Hangar.HangarScreen.Maps\nwait 1\nclick Hangar.MapsScreen.MapField.ShowInfo\nwait 1\n" +
                                 Active("Hangar.MapsScreen.MapInfo") + "key Escape\nwait 1\n" + Active("Hangar.MapsScreen.MapInfo") +
                                 "click Hangar.MapsScreen.MapField#3.Select\nwait 1\n" + Active("Hangar.MapsScreen.MapsScreen") +
                                 "click Hangar.MapsScreen.MapField#1.Select\nwait 1\n" + Active("Hangar.MapsScreen.MapsScreen") +
                                 Active("Hangar.HangarScreen") + "click Game.LoadParams.MapId");
        Assert.Equal("True - True - True", Probes(output));
        Assert.Single(Regex.Matches(output, "logEvent map_select"));
        Assert.Contains("logEvent map_select {map=map_crystal_mine}", output);
        Assert.EndsWith("Result: 1", output.Trim());
    }

    [Fact] // job 16
    public void ABattleStartsWithNewTeamsOnTheChosenMapAndTheHangarWorksAfterIt()
    {
        var output = GameRun.Run(ToHangar + "click Hangar.HangarScreen.Maps\nwait 1\nclick Hangar.MapsScreen.MapField#2.Select\nwait 1\n" +
                                 "click Hangar.HangarScreen.Battle\nwait 5\nclick Game.TeamsInfo.Teams\nclick Default.LoadLevel.Show Menu_scene\nwait 4\n" +
                                 Active("Hangar.HangarScreen") + "click Hangar.RightBar.Settings\nwait 1\n" + Active("Hangar.SettingsWindow") +
                                 "key Escape\nwait 1\n" + Active("Hangar.SettingsWindow") + Active("Hangar.HangarScreen"));
        Assert.Contains("Scene loaded: PointLevel", output);
        Assert.Equal(6, Regex.Matches(Regex.Match(output, "Result: \\[\\[.*").Value, "Teammate").Count);
        Assert.Contains("IsLocal=True", output);
        Assert.Equal("True True - True", Probes(output));
    }

    [Fact] // job 17
    public void ANameOf3To11CharactersIsSavedAndAShorterOneIsNot()
    {
        var dir = GameRun.NewDataDir();
        var output = GameRun.Run(ToHangar + "click PlayerInfo.PlayerStatistics.Name\nclick UnityEngine.UI.InputField.set_text ab\n" +
                                 "click Hangar.NameEdit.OnEdit\nclick Hangar.NameEdit.OnEditEnd\nclick PlayerInfo.PlayerStatistics.Name\n" +
                                 "click UnityEngine.UI.InputField.set_text Tanker\nclick Hangar.NameEdit.OnEdit\nclick Hangar.NameEdit.OnEditEnd", dir);
        var names = Regex.Matches(output, "^Result: (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(names[0], names[1]);
        Assert.Single(Regex.Matches(output, "logEvent nick_changed"));
        Assert.Contains("Result: Tanker", GameRun.Run("wait 3\nclick PlayerInfo.PlayerStatistics.Name", dir));
    }

    [Fact] // job 18
    public void SettingsSwitchAndStaySwitched()
    {
        var dir = GameRun.NewDataDir();
        GameRun.Run(ToHangar + "click Hangar.RightBar.Settings\nwait 1\nclick Hangar.SettingsWindow.Sound False\n" +
                    "click Hangar.SettingsWindow.LockJoystick True\nclick Hangar.SettingsWindow.Language\nwait 1", dir);
        var next = GameRun.Run("wait 3\nclick Dordevel.SoundManager.GetSoundLevel\nclick Game.UI.InputJoystick.LockCenter\n" +
                               "click Dordevel.Localizator.GetLanguage", dir);
        Assert.Matches("Result: 0\\s+Result: True\\s+Result: Russian", next);
    }

    [Fact] // job 19
    public void DragsTurnTheCameraAndTheTankAndTapsOpenTheSelectorAndNotes()
    {
        const string angles = "click UnityEngine.Camera.transform.eulerAngles\nclick Hangar.HangarInfo.Unit.transform.parent.localEulerAngles\n";
        var output = GameRun.Run(ToHangar + angles + "click HangarCamera.OnPointerDown\nclick HangarCamera.OnDrag 640 360 0 -300\nwait 0.02\n" +
                                 "click HangarCamera.OnPointerUp\nclick Hangar.UnitRotation.OnBeginDrag\nclick Hangar.UnitRotation.OnDrag 640 360 300 0\n" +
                                 "click Hangar.UnitRotation.OnEndDrag\n" + angles + "click Hangar.CasePanel.CaseSlot.Click\n" + Active("Hangar.NotePopup") +
                                 "wait 0.2\nkey Space\nwait 1\n" + Active("Hangar.NotePopup") + "click Hangar.UnitRotation.OnPointerClick\nwait 1\n" +
                                 Active("Hangar.UnitsSelector.UnitsSelectorScreen"));
        var v = Regex.Matches(output, "^Result: \\((\\S+), (\\S+), \\S+\\)$", RegexOptions.Multiline)
            .Select(m => (x: float.Parse(m.Groups[1].Value), y: float.Parse(m.Groups[2].Value))).ToArray();
        Assert.True(v[2].x > v[0].x, "camera pitch " + v[0].x + " -> " + v[2].x); // dragged upward: the camera looks down more
        Assert.True(v[1].y == 0 && v[3].y > 180, "tank yaw " + v[1].y + " -> " + v[3].y); // dragged right: turned left
        Assert.Equal("True - True", Probes(output));
        Assert.Contains("logEvent units_click {from=camera}", output);
    }
}
