/*
 * Plays the hangar and the example screens as a player would. Each test writes a command script of
 * waits, key presses and clicks on type paths, and GameRun runs the game as a child process and
 * returns its console text. Clicks that have an answer print a "Result:" line, and a probe of a
 * type with no active object prints an error. Expect turns that output into an ordered list of
 * answers. Tests that reuse one data directory for a second run check what was saved.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

/// Jobs 5 and 8-19 (the screen framework and the hangar) run from the start: a child process with typed commands.
public class HangarTests
{
    // Boot, then the tutorial's own complete button, which opens the hangar.
    const string Boot = "wait 3\n", Complete = "click Game.TutorialIntroController.Complete\nwait 3\n", ToHangar = Boot + Complete;
    const string UI = "Dordevel.UI.", Cases = "Hangar.CasePanel.", Maps = "Hangar.MapsScreen.";

    /// <summary>
    /// Makes one isActiveAndEnabled probe per type. Each probe answers True or False, or "-"
    /// through Expect when no active object of that type exists.
    /// </summary>
    static string On(params string[] types) => string.Concat(types.Select(t => $"click {t}.isActiveAndEnabled\n"));

    /// Checks what the script's probes answered, in order: a value ("Result: x" gives x) or "-" for no active
    /// object; "*" in `expected` takes any answer. Gives the answers.
    static string[] Expect(string expected, string output)
    {
        // Only lines that are wholly a Result or a no-active error count; other lines, including
        // other error texts, are skipped.
        var got = Regex.Matches(output, "^(?:Result: (.*)|Error: no active \\S+)$", RegexOptions.Multiline)
            .Select(m => m.Groups[1].Success ? m.Groups[1].Value : "-").ToArray();
        var want = expected.Split('|');
        // A count mismatch fails just as a differing answer does: the pattern "True|*" passes
        // against the answers True, 7 but fails against True alone. The failure message shows the
        // pattern, the answers and the whole output.
        Assert.True(want.Length == got.Length && want.Zip(got).All(p => p.First == "*" || p.First == p.Second),
            expected + "\n" + string.Join("|", got) + "\n" + output);
        return got;
    }

    [Fact] // job 5
    public void ExampleScreensMoveBetweenScenesAndBackClosesPopupsFirst()
    {
        // Answers in order: the popup shows; Escape closes it and leaves the main menu; after
        // going to the second screen and back it is hidden again; the popup's GoNext closes it
        // onto the second screen; Escape then reaches the main menu; Escape pressed 0.1 s after
        // the second screen's GoToNext still leaves the third screen reachable; the last moves end
        // on the main menu with its SuperButton.
        var output = GameRun.Run($"wait 1\nclick {UI}MainMenuScreen.ShowPopup\nwait 1\n" + On(UI + "PopupExample") + "key Escape\nwait 1\n" +
            On(UI + "PopupExample", UI + "MainMenuScreen") + $"click {UI}MainMenuScreen.GoToNext\nwait 1\n" +
            $"click {UI}SecondScreen.GoBack\nwait 1\n" + On(UI + "MainMenuScreen", UI + "SecondScreen") +
            $"click {UI}MainMenuScreen.ShowPopup\nwait 1\nclick {UI}PopupExample.GoNext\nwait 1\n" + On(UI + "PopupExample", UI + "SecondScreen") +
            "key Escape\nwait 1\n" + On(UI + "MainMenuScreen") + $"click {UI}MainMenuScreen.GoToNext\nwait 1\n" + // back from it closes it, not the popup
            $"click {UI}SecondScreen.GoToNext\nwait 0.1\nkey Escape\nwait 2\nclick {UI}ThirdScreen.GoToNext\nwait 1\nclick {UI}ForthScreen.GoBack\nwait 1\n" +
            On(UI + "ThirdScreen") + $"click {UI}ThirdScreen.GoToNext\nwait 1\nclick {UI}ForthScreen.GoToNext\nwait 2\n" +
            On(UI + "MainMenuScreen", UI + "SuperButton"), startScene: "ExampleScene");
        Expect("True|-|True|True|-|-|True|True|True|True|True", output); // Back waits for the scene it leaves for
        // ExampleScene2 loads, the fourth screen reports its argument twice, and then ExampleScene
        // loads again; the lazy [\s\S]*? lets each gap span lines.
        Assert.Matches("Scene loaded: ExampleScene2(?:[\\s\\S]*?ForthScreen says: This is argument!){2}[\\s\\S]*?Scene loaded: ExampleScene\\s", output);
    }

    [Fact] // job 8
    public void StartUpShowsTheBarsTheTankAndGrantsPendingRewards()
    {
        // AddCase gives the first answer, True; Add and Complete print none. After it come the
        // tank's parent, the music, both bar texts, the nickname, the profile name, the two bars,
        // the slot's icon and the coins.
        var output = GameRun.Run(Boot + "click PlayerInfo.Money.Add Experience 120\nclick PlayerInfo.PlayerCases.AddCase 0\n" + Complete +
            "click Hangar.HangarInfo.Unit.transform.parent.name\nclick Dordevel.SoundManager.MusicSource.clip.name\n" +
            "click Dordevel.SoundManager.MusicSource.isPlaying\nclick Hangar.PlayerBar.levelText.text\n" +
            "click Hangar.PlayerBar.experienceText.text\nclick Hangar.PlayerBar.nickname.text\nclick PlayerInfo.PlayerStatistics.Name\n" +
            On("Hangar.MoneyBar", "Hangar.RightBar") + $"click {Cases}CaseSlot.icon.sprite.name\nclick PlayerInfo.Money.Get Money");
        var a = Expect("True|TankPlace|SampleArtist_-_Unreached|True|2|120|*|*|True|True|common_case|200", output); // coin,200 for level 2
        // The nickname on the player bar is the profile's name.
        Assert.Equal(a[7], a[6]);
    }

    [Fact] // job 9
    public void ChoosingATankChangesTheHangarTankAndIsSaved()
    {
        // The second run boots in this directory and must still find the Medic selected.
        var dir = GameRun.NewDataDir();
        var output = GameRun.Run(ToHangar + "click Hangar.RightBar.Heroes\nwait 1\nclick Hangar.UnitsSelector.UnitsSelectorCell#1.Select\nwait 1\n" +
            "click Hangar.UnitUpgrade.PortraitFrame.Select\nwait 1\n" + On("Hangar.HangarScreen", "Hangar.UnitsSelector.UnitsSelectorScreen", "Hangar.UnitUpgrade.UnitUpgradeScreen") +
            "click Hangar.HangarInfo.Unit.GetWeapon Ability", dir);
        Expect("True|-|-|*", output);
        Assert.Contains("Result: Weapon {Description=healing_descr", output); // the Medic's
        Expect("Medic", GameRun.Run(Boot + "click PlayerInfo.Units.SelectedUnit.Name", dir));
    }

    [Fact] // job 10
    public void AnUpgradeTakesUnitExperienceAndMoneyAndWithoutMoneyANoteSaysSo()
    {
        const string unit = "click PlayerInfo.Units.SelectedUnit.", upgrade = "click Hangar.UnitUpgrade.InfoFrame.Upgrade\n";
        // With 130 experience and no coins, a note appears. With 99 experience and 150 coins, the
        // level stays 1. With 130 experience the level rises, leaving 30 of the 200 the next level
        // needs and 150 - 100 = 50 coins. The set_ and Add clicks print no answer.
        var output = GameRun.Run(ToHangar + $"{unit}set_VacantExperience 130\nclick Hangar.RightBar.Heroes\nwait 1\n" +
            "click Hangar.UnitsSelector.UnitsSelectorCell#0.Select\nwait 1\n" + upgrade + "click Hangar.NotePopup.message.text\n" +
            $"{unit}set_VacantExperience 99\nclick PlayerInfo.Money.Add Money 150\n{upgrade}{unit}Level\n" +
            $"{unit}set_VacantExperience 130\n{upgrade}click Hangar.UnitUpgrade.InfoFrame.expValue.text\n{unit}Level\nclick PlayerInfo.Money.Get Money");
        Expect("Not enough coins|1|30/200|2|50", output); // level 1 -> 2 takes 100 experience and 100 coins
        // Only the upgrade that went through is logged.
        Assert.Single(Regex.Matches(output, "logEvent unit_upgrade \\{unit=Guardian, level=1\\}"));
    }

    [Fact] // job 11
    public void ASlotCountsDownAndAReadyCaseOpensWithItsLoot()
    {
        // An empty slot shows its empty message, and neither the open label nor the timer.
        const string empty = $"click {Cases}CaseSlot.emptyMessage.activeInHierarchy\nclick {Cases}CaseSlot.openText.activeSelf\n" +
            $"click {Cases}CaseSlot.timer.gameObject.activeSelf\n";
        // Tapping the empty slot gives a note, which Space closes. A common case is then added and
        // checked at 30.5 s and at 60.5 s. After that it is opened, stepped through, its loot is
        // read, and the screen is left with back.
        var output = GameRun.Run(ToHangar + empty + $"click {Cases}CaseSlot.Click\nclick Hangar.NotePopup.message.text\nwait 0.2\nkey Space\nwait 1\n" +
            On("Hangar.NotePopup") + $"click PlayerInfo.PlayerCases.AddCase 0\nwait 30.5\nclick {Cases}CaseSlot.timer.seconds.text\n" +
            $"click {Cases}CaseSlot.openText.activeInHierarchy\nwait 30\nclick {Cases}CaseSlot.openText.activeInHierarchy\nclick {Cases}CaseSlot.Click\n" +
            $"wait 1\nclick {Cases}CaseOpen.NextStep\nwait 1\nclick {Cases}CaseOpen.NextStep\nwait 5\nclick {Cases}CaseOpen.coinsField.value.text\n" +
            $"click {Cases}CaseOpen.unitsExpField.value.text\nclick PlayerInfo.Units.Get Guardian\nclick PlayerInfo.Units.Get Medic\n" +
            $"click {Cases}CaseOpen.OnBackPressed\nwait 1\n" + On(Cases + "CaseOpen") + "click PlayerInfo.Money.Get Money\nclick PlayerInfo.PlayerCases.CaseCount\n" + empty);
        // Indexes: 5 is AddCase, 6 the seconds left, 7-8 the open label before and after the case
        // is ready, 9-10 the coins and experience shown, 11-12 the two tanks, 13 the closed
        // opening screen, 14 the coins held, 15 the cases left, and the last three the empty slot
        // again.
        var a = Expect("True|False|False|WIN A BATTLE TO GET A CASE|-|True|29|False|True|*|*|*|*|-|*|0|True|False|False", output);
        // The coins shown on the loot screen equal the coins held afterwards.
        Assert.Equal(a[9], a[14]);
        Assert.InRange(int.Parse(a[14]), 50, 100);
        // The experience goes to one of the two tanks the player has, both at 0 before.
        Assert.Equal(int.Parse(a[10]), a[11..13].Sum(u => int.Parse(Regex.Match(u, "VacantExperience=(\\d+)").Groups[1].Value)));
    }

    [Fact] // job 12
    public void ABoostWithoutEnoughCrystalsSaysSoAndWithThemOpensTheCase()
    {
        // The boost price is read at once and again 300 s later. Boost without crystals shows a
        // note and keeps the boost open. After 5 crystals are added, two quick Boost taps open the
        // case, which is then stepped to its get button.
        var output = GameRun.Run(ToHangar + $"click PlayerInfo.PlayerCases.AddCase 1\nwait 1\nclick {Cases}CaseSlot.Click\nwait 1\nclick {Cases}CaseBoost.price.text\n" +
            $"wait 300\nclick {Cases}CaseBoost.price.text\nclick {Cases}CaseBoost.Boost\nclick Hangar.NotePopup.message.text\n" + On(Cases + "CaseBoost") +
            $"wait 0.2\nkey Space\nwait 1\nclick PlayerInfo.Money.Add PremiumMoney 5\nclick {Cases}CaseBoost.Boost\nclick {Cases}CaseBoost.Boost\nwait 1\n" +
            On(Cases + "CaseBoost", Cases + "CaseOpen") + $"click {Cases}CaseOpen.NextStep\nwait 1\nclick {Cases}CaseOpen.NextStep\nwait 5\n" +
            $"click {Cases}CaseOpen.getButton.activeSelf\nclick PlayerInfo.Money.Get PremiumMoney");
        // The rare case's 600 s cost 10 crystals, half of them 5; all 5 are spent, its loot gives 5 to 9. A double tap opens it once.
        var a = Expect("True|10|5|Not enough crystals|True|-|True|True|*", output);
        Assert.InRange(int.Parse(a[8]), 5, 9);
        Assert.Contains("logEvent case_open {id=1}", output);
    }

    [Fact] // job 13
    public void ALevelUpShowsTheWindowAndItsRewardOnce()
    {
        // Reloads the menu scene so that the hangar is rebuilt after each experience gain.
        const string reload = "click Default.LoadLevel.Show Menu_scene\nwait 4\n";
        const string granted = "click PlayerInfo.Money.Get Money\nclick PlayerInfo.Money.Get PremiumMoney\nclick PlayerInfo.Units.Get Sniper\n";
        var output = GameRun.Run(ToHangar + "click PlayerInfo.Money.Add Experience 300\n" + reload + "click Hangar.LevelUp.levelText.text\n" +
            "click Hangar.LevelUp.Close\nwait 1\n" + On("Hangar.LevelUp") + "click Hangar.GainRewardPopup.caseField.gameObject.activeSelf\n" +
            "click Hangar.GainRewardPopup.Click\nwait 1\n" + On(Cases + "CaseOpen") + "click PlayerInfo.Money.Get Money\nclick PlayerInfo.Money.Get PremiumMoney\n" +
            "click PlayerInfo.Money.Add Experience 700\n" + reload + "click Hangar.LevelUp.levelText.text\n" + granted + reload + On("Hangar.LevelUp") + granted);
        // Answers: 0 the level, 1 the closed window, 2 the popup's case, 3 the opened case, 4-5
        // the coins and crystals at level 3, 6 the level after 700 more experience, 7-9 the
        // grants, 10 no window after another reload, 11-13 the grants read again.
        var a = Expect("3|-|True|True|*|*|6|*|*|*|-|*|*|*", output);
        Assert.InRange(int.Parse(a[4]), 300, 400); // coin,200 for level 2 and the level-3 case
        // Levels 4-6: the Sniper, a map and 20 crystals; none of them twice.
        Assert.Equal((a[4], a[4], int.Parse(a[5]) + 20), (a[7], a[11], int.Parse(a[8])));
        Assert.Equal((a[8], a[9]), (a[12], a[13]));
        Assert.Contains("Name=Sniper, VacantExperience=0, ExperienceForNextLevel=100, Level=1,", a[9]);
    }

    [Fact] // job 14
    public void TheRewardsTrackShowsEveryRewardAndTheProgressAndGoesBack()
    {
        const string track = "click Hangar.LevelRewards.LevelRewards.";
        // The hangar opens with 300 experience. The track's point count, its ninth point, the
        // second money reward, the first map and the fill width are read, and then Escape closes
        // the track.
        var output = GameRun.Run(Boot + "click PlayerInfo.Money.Add Experience 300\n" + Complete + "click Hangar.PlayerBar.ShowRewards\nwait 1\n" +
            $"{track}rewardPoints.Count\n{track}rewardPoints.8.value.text\n{track}rewardMoney.1.value.text\n" +
            $"{track}rewardMaps.0.mapName.text\n{track}fillLine.sizeDelta.x\nkey Escape\nwait 1\n" +
            On("Hangar.LevelRewards.LevelRewards", "Hangar.HangarScreen"));
        // Level 10 needs 2700; level 3 with 300 of 250..450: a quarter past the level-3 point at (1 + 0.2) * 300.
        Expect("9|2700|20|Desert|435|-|True", output);
        Assert.Contains("logEvent playerbar_click", output);
    }

    [Fact] // job 15
    public void MapsScreenChoosesAnOpenMapAndLockedOnesStayLocked()
    {
        // The first map's info shows its name, and Escape closes it. Locked map 3 shows its lock
        // value and refuses to be selected. Selecting map 1 returns to the hangar and sets the map
        // id to 1.
        var output = GameRun.Run(ToHangar + $"click Hangar.HangarScreen.Maps\nwait 1\nclick {Maps}MapField.ShowInfo\nwait 1\nclick {Maps}MapInfo.mapName.text\n" +
            $"key Escape\nwait 1\n" + On(Maps + "MapInfo") + $"click {Maps}MapField#3.lockInfoValue.text\nclick {Maps}MapField#3.Select\nwait 1\n" +
            On(Maps + "MapsScreen") + $"click {Maps}MapField#1.Select\nwait 1\n" + On(Maps + "MapsScreen", "Hangar.HangarScreen") +
            "click Game.LoadParams.MapId");
        Expect("Polygon|-|700|True|-|True|1", output); // map 3 needs level 5
        // Only one selection is logged, so the refused selection logs nothing.
        Assert.Single(Regex.Matches(output, "logEvent map_select"));
        Assert.Contains("logEvent map_select {map=map_crystal_mine}", output);
    }

    [Fact] // job 16, and the hangar after a battle
    public void ABattleStartsWithNewTeamsOnTheChosenMapAndTheHangarWorksAfterIt()
    {
        var back = "key Escape\nwait 1\n";
        // After a battle on map 2 the teams are read and the menu scene is reloaded. Each hangar
        // screen is then opened and closed with Escape. The run ends with the empty case slot's
        // note over an active hangar.
        var output = GameRun.Run(ToHangar + $"click Hangar.HangarScreen.Maps\nwait 1\nclick {Maps}MapField#2.Select\nwait 1\n" +
            "click Hangar.HangarScreen.Battle\nwait 5\nclick Game.TeamsInfo.Teams\nclick Default.LoadLevel.Show Menu_scene\nwait 4\n" +
            "click Hangar.RightBar.Heroes\nwait 1\nclick Hangar.UnitsSelector.UnitsSelectorCell.Select\nwait 1\n" +
            On("Hangar.UnitUpgrade.UnitUpgradeScreen") + back + back + "click Hangar.RightBar.Settings\nwait 1\n" +
            On("Hangar.SettingsWindow") + back + "click Hangar.PlayerBar.ShowRewards\nwait 1\n" + On("Hangar.LevelRewards.LevelRewards") +
            back + $"click Hangar.HangarScreen.Maps\nwait 1\nclick {Maps}MapField.ShowInfo\nwait 1\n" + On(Maps + "MapInfo") +
            back + back + $"click {Cases}CaseSlot.Click\n" + On("Hangar.NotePopup", "Hangar.HangarScreen"));
        Assert.Contains("Scene loaded: PointLevel", output);
        // The teams text is the first answer, followed by the six screen probes.
        var teams = Expect("*|True|True|True|True|True|True", output)[0];
        // Six teammates, with the local player among them.
        Assert.Equal(6, Regex.Matches(teams, "Teammate").Count);
        Assert.Contains("IsLocal=True", teams);
    }

    [Fact] // job 17
    public void ANameOf3To11CharactersIsSavedAndAShorterOneIsNot()
    {
        var dir = GameRun.NewDataDir();
        const string name = "click PlayerInfo.PlayerStatistics.Name\n", warning = "click Hangar.NameEdit.warningText.gameObject.activeSelf\n";
        // "ab" has two characters and "Tanker" has six; each name is typed, and then the edit
        // start and end handlers run.
        var output = GameRun.Run(ToHangar + name + "click UnityEngine.UI.InputField.set_text ab\nclick Hangar.NameEdit.OnEdit\nclick Hangar.NameEdit.OnEditEnd\n" +
            warning + name + "click UnityEngine.UI.InputField.set_text Tanker\nclick Hangar.NameEdit.OnEdit\nclick Hangar.NameEdit.OnEditEnd\n" + warning, dir);
        // Answers: the name before, the warning after "ab", the name after, and the warning after
        // "Tanker".
        var a = Expect("*|True|*|False", output);
        Assert.Equal(a[0], a[2]);
        Assert.Single(Regex.Matches(output, "logEvent nick_changed"));
        Expect("Tanker", GameRun.Run(Boot + name, dir));
    }

    [Fact] // job 18
    public void SettingsSwitchAndStaySwitched()
    {
        var dir = GameRun.NewDataDir();
        const string settings = "click Hangar.RightBar.Settings\nwait 1\n", window = "click Hangar.SettingsWindow.";
        const string read = window + "soundText.text\n" + window + "musicText.text\n" + window + "lockJoystickText.text\n" +
            "click Dordevel.SoundManager.GetSoundLevel\nclick Dordevel.SoundManager.GetMusicLevel\nclick Game.UI.InputJoystick.LockCenter\n";
        // A tap on a toggle sets its isOn; its saved listener calls the window's handler.
        Expect("OFF|ON|ON|0|1|True", GameRun.Run(ToHangar + settings + window + "sound.set_isOn False\n" + window + "lockJoystick.set_isOn True\n" +
            read + window + "music.set_isOn False\n" + window + "Language\nwait 1", dir));
        // Music is now off, since it was switched off after the first read, and the saved language
        // switch shows the labels in Russian.
        Expect("ВЫКЛ|ВЫКЛ|ВКЛ|0|0|True|Russian", GameRun.Run(Boot + settings + read + "click Dordevel.Localizator.GetLanguage", dir));
    }

    [Fact] // job 19
    public void DragsTurnTheCameraAndTheTankAndTapsOpenTheSelectorAndNotes()
    {
        const string camera = "click UnityEngine.Camera.transform.eulerAngles\n", tank = "click Hangar.HangarInfo.Unit.transform.parent.localEulerAngles\n";
        // Answers: the camera (0) and the tank's turn (1) before any drag, the camera after the
        // first drag (2), after the release (3) and a second later (4), the tank after its drag
        // (5), the note's position (6), the closed note (7), and the selector opened by a tap on
        // the tank (8).
        var output = GameRun.Run(ToHangar + camera + tank + "click HangarCamera.OnPointerDown\nclick HangarCamera.OnDrag 640 360 0 -300\nwait 0.02\n" +
            camera + "click HangarCamera.OnDrag 640 360 0 300\nwait 0.02\nclick HangarCamera.OnPointerUp\nwait 0.02\n" + camera + "wait 1\n" + camera +
            "click Hangar.UnitRotation.OnBeginDrag\nclick Hangar.UnitRotation.OnDrag 640 360 300 0\n" +
            "click Hangar.UnitRotation.OnEndDrag\n" + tank + $"click {Cases}CaseSlot.Click\nclick Hangar.NotePopup.field.position\n" +
            "wait 0.2\nkey Space\nwait 1\n" + On("Hangar.NotePopup") + "click Hangar.UnitRotation.OnPointerClick\nwait 1\n" +
            On("Hangar.UnitsSelector.UnitsSelectorScreen"));
        // 680 is the first slot's x of 540 plus 140; y stays at 80.
        var a = Expect("*|*|*|*|*|*|(680.00, 80.00, 0.00)|-|True", output); // the note beside the first slot (540, 80)
        var v = a.Take(6).Select(s => Regex.Match(s, "^\\((\\S+), (\\S+), (\\S+)\\)").Groups).Select(g => (x: float.Parse(g[1].Value), y: float.Parse(g[2].Value), z: float.Parse(g[3].Value))).ToArray();
        Assert.True(v[2].x > v[0].x, "camera pitch " + v[0].x + " -> " + v[2].x); // dragged upward: the camera looks down more
        // The drags only pitched: in the second after the release the camera keeps upright and yaws no more than its idle spin.
        Assert.True(v[3..5].All(c => c.z == 0 && Math.Abs(c.y - v[0].y) < 3), "camera " + a[0] + " -> " + a[3] + " -> " + a[4]);
        // Euler angles wrap into 0-360, so a left turn reads as a large value: a turn of 20
        // degrees left shows as 340.
        Assert.True(v[1].y == 0 && v[5].y > 180, "tank yaw " + v[1].y + " -> " + v[5].y); // dragged right: turned left
        Assert.Contains("logEvent units_click {from=camera}", output);
    }
}
