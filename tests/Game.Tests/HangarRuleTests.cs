using System;
using System.Linq;
using System.Reflection;
using Data;
using Dordevel;
using Dordevel.UI;
using Hangar.CasePanel;
using Hangar.UnitUpgrade;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// Rules the hangar jobs rest on, through the project's own code in this process.
[Collection("Engine")]
public class HangarRuleTests
{
    public class First : AbstractScreen { public int Returns; public override void Return() { Returns++; base.Return(); } }
    public class Second : AbstractScreen { }
    public class Popup1 : AbstractPopup { }
    public class Popup2 : AbstractPopup { }
    public class Panel : AbstractPanel { }

    static void NewPlayer()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", GameRun.NewDataDir());
        EngineLoop.Reset();
        SavePrefs.Init();
        PlayerInfoInitializer.Init();
    }

    static void Set(object o, string field, object value) =>
        o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

    static void SetBalance(Money.Param param, int value) => Money.Add(param, value - Money.Get(param));

    [Fact]
    public void BackClosesPopupsFirstThenReturnsToThePreviousScreenAfterItsHide()
    {
        EngineLoop.Reset();
        var s = new[] { typeof(First), typeof(Second), typeof(Popup1), typeof(Popup2), typeof(Panel) }
            .Select(t => (AbstractScreen)new GameObject(t.Name).AddComponent(t)).ToArray();
        var animator = s[1].gameObject.AddComponent<ElementAnimator>();
        animator.ShowType = animator.HideType = ElementAnimator.HideSideType.Alpha;
        var host = new GameObject("ScreenController");
        host.SetActive(false);
        host.AddComponent<ScreenController>().FirstScreen = typeof(First).AssemblyQualifiedName;
        host.SetActive(true);
        string Shown() => string.Concat(s.Select(x => x.gameObject.activeSelf ? "1" : "0"));
        Assert.Equal("10000", Shown());

        ScreenController.Show<Panel>();
        ScreenController.Show<Second>();
        ScreenController.Show<Popup1>();
        ScreenController.Show<Popup2>();
        Assert.Equal("01111", Shown());

        ScreenController.GoBack();
        Assert.Equal("01101", Shown());
        Input.PressKey(KeyCode.Escape);
        EngineLoop.Frame(0.02f);
        Assert.Equal("01001", Shown());

        ScreenController.GoBack(); // Second fades out before First returns
        EngineLoop.Run(0.1f);
        Assert.Equal(("01001", 0), (Shown(), ((First)s[0]).Returns));
        EngineLoop.Run(1);
        Assert.Equal(("10001", 1), (Shown(), ((First)s[0]).Returns));

        ScreenController.GoBack(); // nothing left to go back to
        Assert.Equal("10001", Shown());
    }

    [Fact]
    public void AnUpgradeNeedsTheUnitExperienceAndThePriceOfTheLevelItLeaves()
    {
        NewPlayer();
        var unit = Units.Get(UnitsInfo.Units[0].Name);
        var frame = new GameObject("InfoFrame").AddComponent<InfoFrame>();
        Set(frame, "unit", unit);
        Set(frame, "upgradeButton", new GameObject("Upgrade").AddComponent<Button>());
        int level = unit.Level;
        var price = UnitsInfo.GetLevel(level).Price;
        unit.VacantExperience = unit.ExperienceForNextLevel - 1;
        SetBalance(price.Type, price.Value);
        frame.Upgrade();
        Assert.Equal((level, price.Value), (unit.Level, Money.Get(price.Type)));

        unit.VacantExperience = unit.ExperienceForNextLevel + 5;
        SetBalance(price.Type, price.Value - 1);
        frame.Upgrade();
        Assert.Equal((level, price.Value - 1), (unit.Level, Money.Get(price.Type)));
        Assert.True(Object.FindObjectOfType<Hangar.NotePopup>());

        SetBalance(price.Type, price.Value + 7);
        frame.Upgrade();
        Assert.Equal((level + 1, 7, 5), (unit.Level, Money.Get(price.Type), unit.VacantExperience));
    }

    [Fact]
    public void ABoostCostsTheTimeLeftInCrystalsAndOpensTheCaseOnlyWhenPaid()
    {
        NewPlayer();
        var boost = Object.Instantiate(Resources.Load<CaseBoost>("Screens/CaseBoost"));
        boost.Init();
        var @case = CaseList.GetCase(1);
        var row = new PlayerCases.CaseRow(@case);
        int opened = 0;
        int price = Mathf.CeilToInt(@case.TimeToOpen / 60f);
        SetBalance(Money.Param.PremiumMoney, price / 2 + 1);
        boost.Show(new object[] { row, new Action<PlayerCases.CaseRow>(r => opened++) });
        boost.Boost();
        Assert.Equal((0, price / 2 + 1), (opened, Money.Get(Money.Param.PremiumMoney)));
        Assert.True(row.OpenAt > Default.Utils.SynchronizedTime.Time);

        EngineLoop.Run(@case.TimeToOpen / 2f, 0.5f); // half the time left: half the price
        boost.Boost();
        Assert.Equal((1, 1), (opened, Money.Get(Money.Param.PremiumMoney)));
        Assert.True(row.OpenAt <= Default.Utils.SynchronizedTime.Time);
    }

    [Fact]
    public void EachLevelRewardIsGrantedOnce()
    {
        NewPlayer();
        SavePrefs.Set("LevelRewards_casesGain", new int[0]);
        var rewards = PlayerLevelsList.GetAllRewards();
        int last = Array.FindLastIndex(rewards, r => r.Type == LevelReward.RewardType.Money) + 2;
        int coins = Money.Get(Money.Param.Money), crystals = Money.Get(Money.Param.PremiumMoney), instant = PlayerCases.InstantCaseCount;
        for (int i = 0; i < 2; i++)
            Hangar.LevelRewards.LevelRewards.CheckRewards(last);

        var granted = rewards.Take(last - 1).ToArray();
        var money = granted.Where(r => r.Type == LevelReward.RewardType.Money).Select(r => Hangar.LevelRewards.RewardFieldMoney.GetPrice(r.Value)).ToArray();
        Assert.Equal(coins + money.Where(p => p.Type == Money.Param.Money).Sum(p => p.Value), Money.Get(Money.Param.Money));
        Assert.Equal(crystals + money.Where(p => p.Type == Money.Param.PremiumMoney).Sum(p => p.Value), Money.Get(Money.Param.PremiumMoney));
        Assert.Equal(instant + granted.Count(r => r.Type == LevelReward.RewardType.Case), PlayerCases.InstantCaseCount);
        Assert.All(granted.Where(r => r.Type == LevelReward.RewardType.Unit), r => Assert.Equal(1, Units.Get(r.Value).Level));
    }
}
