/*
 * Weapon subtype that adds Health, Time and a ShieldObject reference.
 */
using Game.Unit;

namespace Weapons
{
    [System.Serializable]
    public class Shield : Weapon
    {
        public float Health;

        public float Time;

        public ShieldObject Object;
    }
}
