/*
 * Health pickup that heals the collecting unit by a fixed amount and passes the owerHealth flag
 * along, then shows a pick-heal effect and plays a sound.
 */
using Game.Unit;
using UnityEngine;

namespace Game
{
    public class CollectableHealth : CollectableObject
    {
        [SerializeField]
        private float health;
        [SerializeField]
        private bool owerHealth;

        public override void Collect(UnitObject unit)
        {
            unit.UnitController.Heal(health, null, owerHealth);
            ExplosionController.Show(ExplosionController.ExplosionType.PickHeal, transform.position);
            Dordevel.SoundManager.Play("success-03");
        }
    }
}
