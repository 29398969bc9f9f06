using System.Collections;
using UnityEngine;

namespace Game.Unit
{
    /// <summary>
    /// Put on a target by a zone: deals the weapon's damage at the level (a negative damage heals),
    /// split into one-second ticks over the weapon's affect time, then removes itself.
    /// </summary>
    public class Affector : MonoBehaviour
    {
        public void Init(DestroyableObject target, int level, Weapon weapon, DestroyableObject sender)
        {
            StartCoroutine(AffectRoutine(target, weapon.GetDamage(level), weapon.GetAffectTime(level), sender));
        }

        private IEnumerator AffectRoutine(DestroyableObject target, float damage, float time, DestroyableObject sender)
        {
            // An affect time of 0 gives the whole amount at once.
            int ticks = Mathf.Max(1, Mathf.CeilToInt(time));
            for (int i = 0; i < ticks && target && target.IsAlive; i++)
            {
                if (i > 0)
                    yield return new WaitForSeconds(time / ticks);
                if (damage < 0)
                    target.Heal(-damage / ticks, sender, false);
                else
                    target.Hit(damage / ticks, sender);
            }
            Destroy(gameObject);
        }
    }
}
