/*
 * Calls the save, data-sheet, sound and level code directly in this process. NewEngine gives each
 * test a new data directory and a reset engine loop. RestartSavePrefs uses reflection to clear
 * SavePrefs' private initialized flag and data cache, then calls Init, so the next reads go back
 * to storage instead of the cached copy. The sheet tests set WEB_HOST_OVERRIDE, pump frames until
 * the load callbacks fire, and clear the variable before asserting, so a failed assertion cannot
 * leave it set for later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Data;
using Dordevel;
using PlayerInfo;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// Rules of the boot, save, config and profile jobs, through the project's own code in this process.
[Collection("Engine")]
public class CoreTests
{
    static void NewEngine()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", GameRun.NewDataDir());
        EngineLoop.Reset();
    }

    // SavePrefs reads the store only once per start; a restart is forgetting it.
    static void RestartSavePrefs()
    {
        foreach (var name in new[] { "initialized", "data" })
        {
            // The fields are private and static, which is why NonPublic | Static is needed. A
            // renamed field makes GetField return null, and SetValue then throws. Bool fields get
            // false; the others get null.
            var field = typeof(SavePrefs).GetField(name, BindingFlags.NonPublic | BindingFlags.Static);
            field.SetValue(null, field.FieldType == typeof(bool) ? (object)false : null);
        }
        SavePrefs.Init();
    }

    [Fact]
    public void SaveKeepsEveryStoredTypeAcrossARestart()
    {
        NewEngine();
        RestartSavePrefs();
        // The true flag given here is given again on the matching Get, so each value is read in
        // the same mode it was written.
        SavePrefs.SetInt("PlayerInfo_unit_A_level", 3, true);
        SavePrefs.SetFloat("volume", 0.5f);
        SavePrefs.SetString("PlayerName", "IronFox12");
        SavePrefs.Set("PlayerCases_Cases", new[] { "1|638000000000000000" }, true);
        SavePrefs.Set("PlayerStatistics_values", new[] { 4, 7 });
        var version = SavePrefs.Version;
        SavePrefs.Save();
        // Both saves run so the values reach the stored file before the engine is reset.
        PlayerPrefs.Save();

        EngineLoop.Reset(); // the stored file is read again
        RestartSavePrefs();
        Assert.Equal(3, SavePrefs.GetInt("PlayerInfo_unit_A_level", 0, true));
        Assert.Equal(0.5f, SavePrefs.GetFloat("volume"));
        Assert.Equal("IronFox12", SavePrefs.GetString("PlayerName"));
        Assert.Equal(new[] { "1|638000000000000000" }, SavePrefs.Get("PlayerCases_Cases", new string[0], true));
        Assert.Equal(new[] { 4, 7 }, SavePrefs.Get("PlayerStatistics_values", new int[0]));
        Assert.Equal(version, SavePrefs.Version);
    }

    [Fact]
    public void FailedSheetFetchesKeepTheAssetValuesAndEveryLoadFinishes()
    {
        NewEngine();
        // Values read from the shipped assets before the fetch are the expected values after a
        // failed fetch.
        var weaponId = Resources.Load<WeaponList>("WeaponList").items[0].ID;
        var unitName = UnitsInfo.Units[0].Name;
        var damage = WeaponList.GetWeapon(weaponId).GetDamage(1);
        var health = UnitsInfo.GetUnit(unitName).GetHealth(1);
        var experience = UnitsInfo.GetLevel(3).Experience;

        foreach (var name in new[] { "instance", "itemsDictionary" }) // as on a first start
            typeof(WeaponList).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The sheet host is pointed somewhere the fetches are expected to fail.
        Environment.SetEnvironmentVariable("WEB_HOST_OVERRIDE", "http://127.0.0.1:9");
        int done = 0;
        WeaponList.LoadFromGD(() => done++);
        Assert.Equal(damage, WeaponList.GetWeapon(weaponId).GetDamage(1)); // while the sheet loads
        UnitsInfo.LoadFromGD(() => done++);
        CaseList.LoadFromGD(() => done++);
        // The loop allows up to 500 frames of 0.02 s, which is 10 s of engine time. done reaching
        // 3 means every load ran its callback despite the failure.
        for (int i = 0; i < 500 && done < 3; i++)
            EngineLoop.Frame(0.02f);
        Environment.SetEnvironmentVariable("WEB_HOST_OVERRIDE", null);

        Assert.Equal(3, done);
        Assert.Equal(damage, WeaponList.GetWeapon(weaponId).GetDamage(1));
        Assert.Equal(health, UnitsInfo.GetUnit(unitName).GetHealth(1));
        Assert.Equal(experience, UnitsInfo.GetLevel(3).Experience);
    }

    [Fact]
    public void SheetDecimalsReadAlikeOnACommaDecimalDevice()
    {
        NewEngine();
        var weapon = WeaponList.GetWeapon(0);
        var range = weapon.Range;
        // The served table answers only that sheet's query, with a Range value of 21.5; every
        // other query gets null.
        using var server = GameRun.ServeSheets(q => q.Contains("gid=736101548") ? "1\tRange\n0\t21.5\n" : null, out var port);
        var culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so a culture-dependent parse of
        // 21.5 would go wrong.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        Environment.SetEnvironmentVariable("WEB_HOST_OVERRIDE", $"http://127.0.0.1:{port}");
        bool done = false;
        WeaponList.LoadFromGD(() => done = true);
        for (int i = 0; i < 500 && !done; i++)
            EngineLoop.Frame(0.02f);
        Environment.SetEnvironmentVariable("WEB_HOST_OVERRIDE", null);
        CultureInfo.CurrentCulture = culture;
        var loaded = WeaponList.GetWeapon(0).Range;
        // The shared weapon entry is put back before asserting, so the loaded Range cannot leak
        // into later tests.
        weapon.Range = range;
        Assert.Equal(21.5f, loaded);
    }

    [Fact]
    public void ASoundManagerPlacedInASceneAppliesTheSavedLevelsAndAnotherOneIsRemoved()
    {
        NewEngine();
        PlayerPrefs.SetFloat("musicLevel", 0.5f);
        PlayerPrefs.SetFloat("soundLevel", 0.25f);
        var manager = new GameObject("SoundManager").AddComponent<SoundManager>();
        // Music volume is the saved level times 0.33, so 0.5 × 0.33 = 0.165. Each effect source
        // gets the sound level unchanged.
        Assert.Equal(0.5f * 0.33f, manager.MusicSource.volume, 4);
        Assert.All(manager.Sources.list, s => Assert.Equal(0.25f, s.volume));

        new GameObject("SoundManager").AddComponent<SoundManager>(); // the scene is loaded again
        // After one frame the second manager is removed, leaving only the first.
        EngineLoop.Frame(0.02f);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundManager>());
    }

    [Fact]
    public void ExperiencePastTheLevelTableStillRaisesTheLevel()
    {
        NewEngine();
        SavePrefs.Init();
        PlayerInfoInitializer.Init();
        var infos = Resources.Load<PlayerLevelsList>("PlayerLevelsList").levelInfos;
        int top = infos.Length + 1;
        // top is the row count plus one, and step is the gap between the last two rows. For
        // example, rows ending 900 and 1000 give step 100, ExpToLevel(top) = 1000 and
        // ExpToLevel(top + 2) = 1200.
        int step = infos[^1].ExpToLevel - infos[^2].ExpToLevel;
        Assert.Equal(infos[^1].ExpToLevel, PlayerLevelsList.ExpToLevel(top));
        Assert.Equal(infos[^1].ExpToLevel + 2 * step, PlayerLevelsList.ExpToLevel(top + 2));
        // No reward is defined past the table.
        Assert.Null(PlayerLevelsList.GetReward(top + 1));

        // This adds exactly enough to bring total experience halfway from level top + 2 to top +
        // 3, so the level is top + 2 and progress is 0.5.
        Money.Add(Money.Param.Experience, PlayerLevelsList.ExpToLevel(top + 2) + step / 2 - Money.Get(Money.Param.Experience));
        Assert.Equal(top + 2, PlayerLevel.Level);
        Assert.Equal(0.5f, PlayerLevel.ExpAmountToLevelUp, 2);

        // UnitsInfo.json is read from beside the test binaries. Unit levels past its list grow by
        // the same last gap.
        using var units = System.Text.Json.JsonDocument.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "UnitsInfo.json")));
        var levels = units.RootElement.GetProperty("levels").EnumerateArray().Select(l => l.GetProperty("experience").GetInt32()).ToArray();
        Assert.Equal(levels[^1], UnitsInfo.GetLevel(levels.Length).Experience);
        Assert.Equal(levels[^1] + 2 * (levels[^1] - levels[^2]), UnitsInfo.GetLevel(levels.Length + 2).Experience);
    }
}
