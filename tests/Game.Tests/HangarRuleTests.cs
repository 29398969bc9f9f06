/*
 * Drives the project's screen controller inside the test process. Three screens sit on fresh
 * GameObjects, and a controller is told which screen comes first. The engine loop is stepped by
 * hand so that a fade can be caught halfway. The "Engine" collection keeps the test from running
 * in parallel with that collection's other tests.
 */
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
    /// <summary>
    /// Counts its Return calls, so the test can see when going back has made this screen current
    /// again.
    /// </summary>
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
        // Gives one digit per screen, in the order First, Second, Panel: "011" means Second and
        // Panel are active.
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
}
