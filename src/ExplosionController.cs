/*
 * Keeps one pool of Explosion objects for each explosion type and plays them through static calls.
 * Init finds the controller or loads one, has Utils.GenerateObjects fill each type's parent, and
 * then gathers every Explosion under each parent into a ListIteratorBehaivor keyed by type. Show
 * passes a position or a target to that pool's nextInactive entry. Init must run before Hide or
 * Show, and Show does nothing while no controller instance is held.
 */
using System.Collections.Generic;
using UnityEngine;
using Default.Utils;
using System.Linq;

public class ExplosionController : MonoBehaviour
{
    public enum ExplosionType
    {
        None = 0,
        Bullet,
        Tank,
        LandMine,
        PickHeal
    }

    [SerializeField] Transform bulletExplParent = null;
    [SerializeField] Transform tankExplParent = null;
    [SerializeField] Transform mineExplParent = null;
    [SerializeField] Transform pickHealParent = null;

    /// <summary>
    /// This is static and only has keys for Bullet, Tank, LandMine and PickHeal; None has no entry.
    /// </summary>
    static Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>> items;
    private static ExplosionController instance;

    /// <summary>
    /// The pools are built only when no instance is held, so later calls just hide every explosion
    /// again.
    /// </summary>
    public static void Init()
    {
        if (instance == null)
        {
            // A controller already in the scene is used first; otherwise the ExplosionController
            // prefab is loaded from Resources and instantiated.
            instance = FindObjectOfType<ExplosionController>();
            if (instance == null)
            {
                instance = Instantiate(
                    Resources.Load<ExplosionController>("ExplosionController")
                );
            }

            Utils.GenerateObjects(instance.bulletExplParent, 25);
            Utils.GenerateObjects(instance.tankExplParent, 10);
            Utils.GenerateObjects(instance.mineExplParent, 10);
            Utils.GenerateObjects(instance.pickHealParent, 10);

            // GetComponentsInChildren(true) also collects inactive children, so hidden explosions
            // join the pools.
            items = new Dictionary<ExplosionType, ListIteratorBehaivor<Explosion>>
            {
                {
                    ExplosionType.Bullet, new ListIteratorBehaivor<Explosion>(instance.bulletExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList())
                },
                {
                    ExplosionType.Tank, new ListIteratorBehaivor<Explosion>(instance.tankExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList())
                },
                {
                    ExplosionType.LandMine, new ListIteratorBehaivor<Explosion>(instance.mineExplParent.transform.GetComponentsInChildren<Explosion>(true).ToList())
                },
                {
                    ExplosionType.PickHeal, new ListIteratorBehaivor<Explosion>(instance.pickHealParent.transform.GetComponentsInChildren<Explosion>(true).ToList())
                },
            };
        }

        Hide();
    }

    public static void Hide()
    {
        foreach (ListIteratorBehaivor<Explosion> listIteratorBehaivor in items.Values)
            foreach (Explosion explosion in listIteratorBehaivor.list)
                explosion.Hide();
    }

    static public void Show(ExplosionType type, Vector3 position)
    {
        // The None check keeps the dictionary indexer from throwing KeyNotFoundException, because
        // None has no pool.
        if (instance == null || type == ExplosionType.None) return;
        items[type].nextInactive.Show(position);
    }

    static public void Show(ExplosionType type, Transform target, bool follow = false)
    {
        if (instance == null || type == ExplosionType.None) return;
        items[type].nextInactive.Show(target, follow);
    }

    private void OnDestroy()
    {
        // Once the instance is cleared, Show returns early, and the next Init finds or loads a new
        // controller.
        instance = null;
    }
}
