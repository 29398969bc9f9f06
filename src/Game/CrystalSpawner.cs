/*
 * Spawns crystal pickups on a timer driven by SynchronizedTime. Init hides every pooled crystal,
 * hooks their OnCollect and schedules the first spawn after firstCrystalDelay. Update then spawns
 * one crystal every crystalInterval seconds until Stop is called. Each spawn reuses an inactive
 * crystal or gets another through GetElementOrClone, places it at the origin and tweens it out to
 * a random point at the given radius. Picked crystals have their tween killed and leave the active
 * list, and the picking unit is reported through the callback given to Init.
 */
using DG.Tweening;
using Game.Unit;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

using Default.Utils;

namespace Game
{
    public class CrystalSpawner : MonoBehaviour
    {
        /// <summary>
        /// Pool that each spawn searches for an inactive instance.
        /// </summary>
        [SerializeField] private List<CollectableObject> crystal = null;
        [SerializeField] private float firstCrystalDelay = 20;
        [SerializeField] private float crystalInterval = 10;
        [SerializeField] private float range = 4;

        private List<CollectableObject> activeCrystals;
        /// <summary>
        /// The running move-and-rotate tween for each crystal, kept so that a pick or a respawn can
        /// kill it before it finishes.
        /// </summary>
        private Dictionary<CollectableObject, Sequence> crystalAnimations;

        /// <summary>
        /// Absolute time of the next timed spawn, compared against SynchronizedTime.Time each
        /// frame.
        /// </summary>
        private DateTime nextCrystal;

        /// <summary>
        /// Starts true so that Update does nothing before Init.
        /// </summary>
        private bool stop = true;

        private Action<UnitObject> onCrystalPick;

        public List<CollectableObject> Crystals { get { return activeCrystals; } }

        public void Init(Action<UnitObject> onCrystalPick)
        {
            this.onCrystalPick = onCrystalPick;

            crystalAnimations = new Dictionary<CollectableObject, Sequence>();
            activeCrystals = new List<CollectableObject>();

            // With the default of 20, the first crystal appears 20 seconds after Init, and then
            // one follows every crystalInterval seconds (10 by default).
            nextCrystal = SynchronizedTime.Time.AddSeconds(firstCrystalDelay);

            stop = false;

            for (int i = 0; i < crystal.Count; ++i)
            {
                crystal[i].Hide();
                crystal[i].OnCollect.AddListener(CrystalPick);
            }
        }

        private void CrystalPick(CollectableObject obj, UnitObject unit)
        {
            // Killing the tween stops it from moving a crystal that is being hidden.
            if (crystalAnimations.ContainsKey(obj))
            {
                crystalAnimations[obj].Kill();
                crystalAnimations.Remove(obj);
            }

            if (activeCrystals.Contains(obj)) activeCrystals.Remove(obj);
            obj.Hide();
            if (onCrystalPick != null) onCrystalPick(unit);
        }

        public void SpawnCrystal(Vector3 position, float range)
        {
            var pos = Vector3.zero;
            NavMeshHit navHit;
            // Tries new random angles until the point passes the overlap check and
            // NavMesh.SamplePosition finds the NavMesh within 1 unit of it. The point is always
            // exactly range away from position.
            do
            {
                pos = position + Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0) * Vector3.forward * range;
            }
            while (Physics.CheckSphere(pos + Vector3.up*0.7f, 1, 0) || !NavMesh.SamplePosition(pos, out navHit, 1, NavMesh.AllAreas));

            CollectableObject crys = null;

            for (int i = 0; i < crystal.Count; ++i)
            {
                if (!crystal[i].isActiveAndEnabled)
                {
                    crys = crystal[i];
                    break;
                }
            }

            if (crys == null)
            {
                // With no inactive crystal, an instance is taken from GetElementOrClone at index
                // Count, and it gets the same pick listener as the pooled ones.
                crys = crystal.GetElementOrClone(crystal.Count);
                crys.OnCollect.AddListener(CrystalPick);
            }

            // The crystal starts at the spawn origin, and the tween below moves it to pos over 1
            // second while turning it to a random yaw.
            crys.transform.position = position;
            crys.transform.eulerAngles = new Vector3(0, UnityEngine.Random.Range(0, 360), 0);
            crys.Show();

            var s = DOTween.Sequence();
            s.Append(crys.transform.DOMove(pos, 1));
            s.Join(crys.transform.DORotate(new Vector3(0, UnityEngine.Random.Range(0, 360), 0), 1));

            // A crystal reused before its previous tween finished has that tween killed and
            // replaced, keeping one tween per crystal.
            if (crystalAnimations.ContainsKey(crys))
            {
                crystalAnimations[crys].Kill();
                crystalAnimations[crys] = s;
            }
            else crystalAnimations.Add(crys, s);

            // The Contains check keeps the active list free of duplicates when a crystal is
            // spawned again while still listed.
            if (!activeCrystals.Contains(crys))
                activeCrystals.Add(crys);
        }

        private void SpawnCrystal()
        {
            SpawnCrystal(transform.position, range);
        }

        public void SpawnCrystal(Vector3 position)
        {
            SpawnCrystal(position, range);
        }

        private void CheckSpawnTimer()
        {
            // Spawns once the scheduled time is reached or past. The next time counts from now, so
            // a late frame pushes later spawns back instead of catching up.
            if ((nextCrystal - SynchronizedTime.Time).TotalSeconds <= 0)
            {
                SpawnCrystal();
                nextCrystal = SynchronizedTime.Time.AddSeconds(crystalInterval);
            }
        }

        private void Update()
        {
            if (stop) return;

            CheckSpawnTimer();
        }

        public void Stop()
        {
            stop = true;
        }
    }
}
