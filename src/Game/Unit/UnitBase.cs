using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// A unit built from its UnitsInfo entry: body, the weapon of each purpose, params at its level
    /// and the renderer. Subclasses add what their scene needs.
    /// </summary>
    public class UnitBase : MonoBehaviour
    {
        public int Level { get; private set; }

        public UnitParams UnitParams { get; private set; }

        public UnitRenderer UnitRenderer { get; private set; }

        public Dictionary<Weapon.Purpose, Weapon> Weapons { get; } = new Dictionary<Weapon.Purpose, Weapon>();

        public Dictionary<Weapon.Purpose, WeaponObject> WeaponObjects { get; } = new Dictionary<Weapon.Purpose, WeaponObject>();

        public Weapon GetWeapon(Weapon.Purpose purpose)
        {
            return Weapons.TryGetValue(purpose, out var weapon) ? weapon : null;
        }

        public WeaponObject GetWeaponObject(Weapon.Purpose purpose)
        {
            return WeaponObjects.TryGetValue(purpose, out var weaponObject) ? weaponObject : null;
        }

        protected static T Create<T>(string playerName, Data.UnitsInfo.Unit unit, int level) where T : UnitBase
        {
            var ret = new GameObject(playerName).AddComponent<T>();
            ret.Level = level;
            ret.UnitParams = new UnitParams(unit, level);

            var body = Instantiate(unit.BodyPrefab, ret.transform);
            // Weapons are mounted in the order of Weapon.Purpose, as the UnitsInfo prefab list is.
            foreach (Weapon.Purpose purpose in Enum.GetValues(typeof(Weapon.Purpose)))
            {
                var prefab = unit.GetWeaponPrefab(purpose);
                if (prefab == null)
                    continue;
                var weaponObject = Instantiate(prefab, body.WeaponPlace);
                weaponObject.Init(purpose);
                ret.WeaponObjects.Add(purpose, weaponObject);
                ret.Weapons.Add(purpose, weaponObject.Weapon);
            }

            ret.UnitRenderer = ret.gameObject.AddComponent<UnitRenderer>();
            ret.UnitRenderer.Init();
            return ret;
        }

        private void Update()
        {
            // Lets picked-up bonuses expire.
            UnitParams.Refresh();
        }
    }
}
