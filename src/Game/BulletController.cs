using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Pools the bullets of the battle by type; each type's prefab is Resources "Bullets/&lt;type&gt;".
    /// </summary>
    public static class BulletController
    {
        public enum BulletType
        {
            Shell,
            Rocket
        }

        private static readonly Dictionary<BulletType, List<Bullet>> pools = new Dictionary<BulletType, List<Bullet>>();

        private static Transform parent;

        /// <summary>
        /// Starts empty pools for a new battle; the old bullets went with the old scene.
        /// </summary>
        public static void Init()
        {
            pools.Clear();
            parent = new GameObject("Bullets").transform;
        }

        public static void Launch(BulletType type, Vector3 position, Vector3 direction, int level, int team, float bulletSpeed, float range, Weapon weapon, DestroyableObject sender)
        {
            if (!pools.TryGetValue(type, out var pool))
                pools.Add(type, pool = new List<Bullet>());

            var bullet = pool.Find(b => !b.gameObject.activeSelf);
            if (bullet == null)
            {
                bullet = Object.Instantiate(Resources.Load<Bullet>("Bullets/" + type), parent);
                pool.Add(bullet);
            }
            bullet.Launch(position, direction, level, team, bulletSpeed, range, weapon, sender);
        }
    }
}
