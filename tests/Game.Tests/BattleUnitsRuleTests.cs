/*
 * Builds units straight from unit data into a reset battle, with no scene, and checks the damage,
 * shield, bullet, bonus and area-weapon rules by calling controllers directly. NewBattle resets
 * the engine loop, GameInfo and BulletController before each test. Spawn then creates, teams,
 * names, registers, places and initialises a unit, in that order, so the unit is already in
 * GameInfo when Init runs. Time advances only through EngineLoop, except for the damage bonus,
 * which follows the wall clock.
 */
using System.Collections.Generic;
using Game.Unit;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests;

/// Rules the weapon and damage jobs rest on: units built from the shipped UnitsInfo/WeaponList, in this process.
[Collection("Engine")]
public class BattleUnitsRuleTests
{
    static UnitObject Spawn(string unit, int team, Vector3 position)
    {
        // The name is the unit type plus the team, so Spawn("Striker", 1, …) makes Striker1, the
        // killer name the first test expects in its death log.
        var u = UnitObject.Create(unit + team, Data.UnitsInfo.GetUnit(unit), 1);
        u.UnitController.SetTeam(team);
        u.UnitController.SetName(u.name);
        GameInfo.AddUnit(u);
        u.transform.position = position;
        u.UnitController.Init();
        return u;
    }

    static void NewBattle()
    {
        EngineLoop.Reset();
        GameInfo.Reset();
        BulletController.Init();
    }

    [Fact]
    public void HitIsReportedBeforeDeathSoTheShieldCanHealItBack()
    {
        NewBattle();
        var guard = Spawn("Guardian", 0, Vector3.zero);
        var mate = Spawn("Medic", 0, Vector3.right * 4);
        var enemy = Spawn("Striker", 1, Vector3.forward * 6);
        var c = guard.UnitController;
        var log = new List<string>();
        c.OnHit.AddListener((v, f, d) => log.Add("hit " + d + " alive " + v.IsAlive));
        c.OnDie.AddListener((v, k) => log.Add("die by " + k.Name));

        // A teammate's hit is dropped before either event fires.
        c.Hit(50, mate.UnitController);
        Assert.Empty(log); // no friendly fire

        guard.WeaponController.AddCooldown(Weapon.Purpose.Ability, 3);
        // Charging the ability and preparing it raises the Guardian's shield for the lethal hit
        // below.
        guard.WeaponController.PrepareWeapon(Weapon.Purpose.Ability, true);
        // OnHit fires while the unit is still alive, which lets the shield restore full health. A
        // damage value of 250 means Health + 50 with Health at 200.
        c.Hit(c.Health + 50, enemy.UnitController);
        Assert.True(c.IsAlive);
        Assert.Equal(1f, c.HealthAmount);

        EngineLoop.Run(4); // the charge runs out and the shield goes down
        // With the shield down, the same hit is reported first and then the death by Striker1. The
        // 10-point hit on the dead unit adds nothing to the log.
        c.Hit(c.Health + 50, enemy.UnitController);
        c.Hit(10, enemy.UnitController);
        Assert.Equal(new[] { "hit 250 alive True", "hit 250 alive True", "die by Striker1" }, log);
        Assert.False(c.IsAlive || c.IsActive);
        Assert.Equal(1, GameInfo.Kills[enemy.UnitController]);
    }

    [Fact]
    public void BulletsPassTeammatesHitEnemiesWithTheDamageBonusAndChargeTheUltimate()
    {
        NewBattle();
        var shooter = Spawn("Guardian", 0, Vector3.zero);
        var mate = Spawn("Medic", 0, Vector3.forward * 5);
        var enemy = Spawn("Striker", 1, Vector3.forward * 10);
        // This adds a +0.5 Damage bonus lasting one second.
        shooter.UnitParams.AddBonus(new UnitParams.Bonus
            { Time = 1, Values = new[] { new UnitParams.ParamValue { Type = UnitParams.ParamType.Damage, Value = 0.5f } } });

        shooter.WeaponController.Shoot(Weapon.Purpose.Basic, Vector3.forward);
        EngineLoop.Run(1);

        // The cannon fires two 20-damage shells; each does 30 with the +50% bonus.
        Assert.Equal(1f, mate.UnitController.HealthAmount);
        // The mate between the shooter and the enemy is passed over, and the enemy drops from 180
        // to 120 after two 30-point shells.
        Assert.Equal(180 - 60, enemy.UnitController.Health);
        Assert.Equal(2, GameInfo.Hits[shooter.UnitController]);
        // One Shoot call counts as one shot but two hits.
        Assert.Equal(1, GameInfo.Shots[shooter.UnitController]);
        // Ultimate charge is 0.01 per point of damage, so 60 × 0.01 = 0.6.
        Assert.Equal(60 * 0.01f, shooter.WeaponController.GetCooldown(Weapon.Purpose.Ultimate), 3);

        // The bonus runs out after its time (wall clock, as UnitParams keeps it).
        System.Threading.Thread.Sleep(1100);
        // One frame after the sleep lets UnitParams drop the expired bonus, returning Damage to 1.
        EngineLoop.Frame(0.02f);
        Assert.Equal(1f, shooter.UnitParams[UnitParams.ParamType.Damage]);
    }

    [Fact]
    public void AWeaponButtonOfAUnitWithoutThatWeaponStaysQuiet()
    {
        NewBattle();
        var unit = Spawn("Guardian", 0, Vector3.zero);
        // InputWeapon is left with a button for a weapon the unit no longer has.
        unit.Weapons.Remove(Weapon.Purpose.Ultimate);
        var input = Object.Instantiate(Resources.Load<GameObject>(Game.UI.InputWeapon.AssetPath)).GetComponentInChildren<Game.UI.InputWeapon>();
        var log = BattleModesRuleTests.Printed(() =>
        {
            input.Init(unit.WeaponController);
            EngineLoop.Run(0.1f);
        });
        // The console output from Init and the 0.1 s of frames must contain no exception text.
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void HealSpotHealsTeammatesOnlyAndAMineHitsOneEnemyOnce()
    {
        NewBattle();
        var medic = Spawn("Medic", 0, Vector3.zero);
        var mate = Spawn("Guardian", 0, Vector3.right * 2);
        var enemy = Spawn("Striker", 1, new Vector3(-2, 0, 0));
        mate.UnitController.Hit(100, enemy.UnitController);
        // Both units lose 100 first, so healing can be measured. The enemy's 80 (180 - 100) shows
        // it receives none.
        enemy.UnitController.Hit(100, mate.UnitController);

        medic.WeaponController.AddCooldown(Weapon.Purpose.Ability, 1);
        medic.WeaponController.Shoot(Weapon.Purpose.Ability, Vector3.forward);
        EngineLoop.Run(9); // heals 30 over 3 s, then the spot's place time (8 s) ends
        Assert.Equal(100 + 30, mate.UnitController.Health, 3);
        Assert.Equal(80, enemy.UnitController.Health, 3);
        // No zone object is left once the spot's time is over.
        Assert.Null(Object.FindObjectOfType<AffectorZoneObject>());

        // The mine is laid behind the medic, next to the teammate; the enemy drives over it twice.
        enemy.transform.position = new Vector3(-10, 0, 0);
        medic.WeaponController.AddCooldown(Weapon.Purpose.Ultimate, 1);
        medic.WeaponController.Shoot(Weapon.Purpose.Ultimate, Vector3.forward);
        EngineLoop.Run(0.5f);
        var mine = Object.FindObjectOfType<AffectorZoneObject>();
        // The enemy enters, leaves and re-enters the mine. Only one 60-point hit lands (80 to 20),
        // the mate stays at 130, and the mine is gone afterwards.
        enemy.transform.position = mine.transform.position;
        EngineLoop.Run(0.5f);
        enemy.transform.position = new Vector3(-10, 0, 0);
        EngineLoop.Run(0.5f);
        enemy.transform.position = mine.transform.position;
        EngineLoop.Run(0.5f);
        Assert.Equal(80 - 60, enemy.UnitController.Health, 3);
        Assert.Equal(100 + 30, mate.UnitController.Health, 3);
        Assert.Null(Object.FindObjectOfType<AffectorZoneObject>());
    }
}
