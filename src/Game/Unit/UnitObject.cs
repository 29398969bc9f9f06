/*
 * Builds a playable unit: the base object is created first, then UnitPhysics, WeaponController,
 * each weapon object and UnitController are added and initialized, each receiving the unit or the
 * controller. The weapon objects are initialized after the WeaponController exists because they
 * receive it.
 */
using Default.Utils;
using UnityEngine;

namespace Game.Unit
{
    using Data;

    public class UnitObject : UnitBase
    {
        public UnitController UnitController { get; private set; }

        public UnitPhysics UnitPhysics { get; private set; }

        public WeaponController WeaponController { get; private set; }



        public static UnitObject Create(string playerName, Data.UnitsInfo.Unit unit, int level)
        {
            // Levels below 1 are raised to 1 before anything reads them.
            level = Mathf.Max(1, level);
            var ret = Create<UnitObject>(playerName, unit, level);
            GameObject g = ret.gameObject;

            ret.UnitPhysics = g.AddComponent<UnitPhysics>();
            ret.UnitPhysics.Init(ret);

            ret.WeaponController = g.AddComponent<WeaponController>();
            ret.WeaponController.Init(ret);

            // Each weapon object gets the controller that tracks its charge and aim.
            foreach (var w in ret.WeaponObjects)
                w.Value.Init(ret.WeaponController);

            ret.UnitController = g.AddComponent<UnitController>();
            ret.UnitController.Init(ret);

            return ret;
        }

    }
}
