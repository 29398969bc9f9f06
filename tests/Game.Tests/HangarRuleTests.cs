using System;
using System.Linq;
using Data;
using Dordevel;
using Dordevel.UI;
using PlayerInfo;
using UnityEngine;
using Xunit;

namespace Game.Tests;

/// Rules the hangar jobs rest on, through the project's own code in this process.
[Collection("Engine")]
public class HangarRuleTests
{
    public class First : AbstractScreen { public int Returns; public override void Return() { Returns++; base.Return(); } }
    public class Second : AbstractScreen { }
    public class Panel : AbstractPanel { }

    [Fact]
    public void APanelStaysOutOfTheHistoryAndBackReturnsToThePreviousScreenAfterItsHide()
    {
        EngineLoop.Reset();
        var s = new[] { typeof(First), typeof(Second), typeof(Panel) }.Select(t => (AbstractScreen)new GameObject(t.Name).AddComponent(t)).ToArray();
        var animator = s[1].gameObject.AddComponent<ElementAnimator>();
        animator.ShowType = animator.HideType = ElementAnimator.HideSideType.Alpha;
        var host = new GameObject("ScreenController");
        host.SetActive(false);
        host.AddComponent<ScreenController>().FirstScreen = typeof(First).AssemblyQualifiedName;
        host.SetActive(true);
        string Shown() => string.Concat(s.Select(x => x.gameObject.activeSelf ? "1" : "0"));

        ScreenController.Show<Panel>();
        ScreenController.Show<Second>();
        Assert.Equal("011", Shown());
        ScreenController.GoBack(); // Second fades out before First returns
        EngineLoop.Run(0.1f);
        Assert.Equal(("011", 0), (Shown(), ((First)s[0]).Returns));
        EngineLoop.Run(1);
        Assert.Equal(("101", 1), (Shown(), ((First)s[0]).Returns));
        ScreenController.GoBack(); // nothing left to go back to
        Assert.Equal("101", Shown());
    }

    [Fact]
    public void EachLevelRewardIsGrantedOnce()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", GameRun.NewDataDir());
        EngineLoop.Reset();
        SavePrefs.Init();
        PlayerInfoInitializer.Init();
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
