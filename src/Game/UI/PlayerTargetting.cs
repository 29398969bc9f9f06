/*
 * Picks the player's weapon target, either by click or automatically, and shows lock markers on
 * the target and on the player. A click raycasts against layer 11 and accepts the hit only if it
 * is a unit the player's team can see, then pauses autotargeting for 5 seconds. Update drops a
 * target that is inactive, farther than SeekDistance, or no longer visible. When autotargeting is
 * on and the pause has run out, Update locks onto the nearest living visible unit in range. Init
 * must run first.
 */
namespace Game.UI
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Game.Unit;

    public class PlayerTargetting : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// Static counters shared by every instance and reset by each Init.
        /// </summary>
        public static int clicks = 0;
        public static int targetSelected;
        public const float SeekDistance = 22;

        [SerializeField]
        private TargetLocker3D targetLocker;
        [SerializeField]
        private TargetLocker3D playerLocker;

        private Unit.UnitObject tank;
        private DestroyableObject currentTarget;
        private bool autotarget;
        /// <summary>
        /// Seconds left before autotargeting may choose again. It counts down in Update and may go
        /// negative.
        /// </summary>
        private float lockAutotarget;

        public void Init(Unit.UnitObject tank, bool autotarget)
        {
            this.tank       = tank;
            this.autotarget = autotarget;

            // Both lockers receive a function that always returns 0.
            targetLocker.Init(() => 0);
            targetLocker.InstantHide();
            playerLocker.Init(() => 0);
            playerLocker.Show(GameInfo.PlayerUnit.UnitController);
            lockAutotarget = 0;

            clicks = 0;
            targetSelected = 0;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!tank.UnitController.IsActive)
            {
                return;
            }

            var ray = Camera.main.ScreenPointToRay(eventData.position);
            DestroyableObject target = null;
            clicks ++;
            // The mask 1 << 11 limits the ray to layer 11, out to 100 units.
            if (Physics.Raycast(ray, out var info, 100, 1 << 11))
            {
                var collider = info.collider.GetComponent<DestroyableObjectCollider>();
                if (collider != null)
                {
                    target = collider.Object;
                }
            }
            if (target != null)
            {
                // The clicked object is accepted only if it is the UnitController of a unit in the
                // team's visible list.
                var targets = VisibilityController.GetTeamVisible(tank.UnitController.Team);
                for (int i = 0; i < targets.Count; i++)
                {
                    if(targets[i].UnitController == target)
                    {
                        SelectTarget(target);
                        // A manual pick holds for 5 seconds before autotargeting may replace it.
                        lockAutotarget = 5;
                        targetSelected++;
                        break;
                    }
                }
                
            }
        }

        private void SelectTarget(DestroyableObject target)
        {
            currentTarget = target;
            // Unity's object test also treats a destroyed target as false.
            if (target)
            {
                tank.WeaponController.Target = target.transform;
                targetLocker.Show(target);
            }
            else
            {
                tank.WeaponController.Target = null;
                targetLocker.Hide();
            }
        }

        void Update()
        {
            lockAutotarget -= Time.deltaTime;
            if (currentTarget != null)
            {
                // Distance is measured from the target's pivot to the tank's Center.
                if (!currentTarget.IsActive || ((currentTarget.transform.position - tank.UnitController.Center).magnitude > SeekDistance))
                {
                    if (!currentTarget.IsActive)
                    {
                        // Losing the target to inactivity lets autotargeting choose again this
                        // same frame. Losing it to range or sight keeps any pause already running.
                        lockAutotarget = 0;
                    }
                    SelectTarget(null);
                }
                else
                {
                    // Only unit targets are checked against the visible list. Other destroyables
                    // stay selected while they are active and in range.
                    var targetTank = currentTarget as UnitController;
                    if (targetTank != null)
                    {
                        var isVisible = false;
                        var targets = VisibilityController.GetTeamVisible(tank.UnitController.Team);
                        for (int i = 0; i < targets.Count; i++)
                        {
                            if (targets[i].UnitController == targetTank)
                            {
                                isVisible = true;
                                break;
                            }
                        }    
                        if (!isVisible)
                        {
                            SelectTarget(null);
                        }
                    }
                }
            }
            if (autotarget && (lockAutotarget <= 0))
            {
                var targets = VisibilityController.GetTeamVisible(tank.UnitController.Team);
                if (targets.Count > 0)
                {
                    // 10000 exceeds any candidate distance, since units beyond SeekDistance (22)
                    // are skipped before the comparison.
                    float minDist = 10000;
                    int minTarget = -1;
                    for (int i = 0; i < targets.Count; i++)
                    {
                        if (!targets[i].UnitController.IsAlive)
                        {
                            continue;
                        }
                        var delta = targets[i].UnitController.Center - tank.UnitController.Center;
                        var dist = delta.magnitude;
                        if (dist > SeekDistance)
                        {
                            continue;
                        }
                        if (dist < minDist)
                        {
                            minDist = dist;
                            minTarget = i;
                        }
                    }
                    if (minTarget >= 0)
                    {
                        SelectTarget(targets[minTarget].UnitController);
                        // The next automatic pick waits one second. For example, if a nearer enemy
                        // enters range, the switch to it can lag by up to a second.
                        lockAutotarget = 1;
                    }
                }
            }
        }
    }
}
