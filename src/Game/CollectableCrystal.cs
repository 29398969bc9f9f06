/*
 * Crystal pickup whose own collect step only plays a sound.
 */
using UnityEngine;

namespace Game
{
    public class CollectableCrystal : CollectableObject
    {
        public override void Collect(Unit.UnitObject unit)
        {
            Dordevel.SoundManager.Play("Shine Collect");
        }
    }
}
