/*
 * Shows a range-and-spread aim marker for the weapon the parent unit is preparing, and keeps it
 * turned toward the unit's aim direction while it is shown. Start subscribes to the parent weapon
 * controller's prepare event. Each event resizes the marker, sets its shader angle, and starts or
 * stops a per-frame rotation coroutine.
 */
namespace Game.UI
{
    using System.Collections;
    using UnityEngine;

    public class AimArea : MonoBehaviour
    {
        public const string AssetPath = "UI/AimArea";

        [SerializeField]
        private Renderer aim;
        [SerializeField]
        private Transform aimTransform;
        [SerializeField]
        private float thresholdDeg0 = 0.95f;
        [SerializeField]
        private float thresholdDeg180 = 0.5f;
        [SerializeField]
        private float rangeRatio = .5f;

        private Material aimMaterial;

        private Unit.WeaponController weaponController;
        private Coroutine aimRoutine;

        private void Start()
        {
            // Without a weapon controller among the parents the marker has nothing to follow, so
            // the whole object is destroyed.
            weaponController = GetComponentInParent<Unit.WeaponController>();
            if(weaponController == null)
            {
                Destroy(this.gameObject);
                return;
            }

            weaponController.OnPrepare.AddListener(OnWeaponPrepare);
            aim.enabled = false;
            // The shared material is edited, so the "_Angle" value set later applies to every
            // renderer that uses this material.
            aimMaterial = aim.sharedMaterial;
        }

        private void OnWeaponPrepare(Weapon.Purpose purpose, bool prepare)
        {
            var weapon = weaponController.GetWeapon(purpose);
            if (weapon.Name == "Shield")
            {
                return;
            }
            aim.enabled = prepare && weapon.Aimable;
            // A scatter of 0 degrees gives thresholdDeg0 (0.95) and 180 gives thresholdDeg180
            // (0.5). For example, 90 degrees lerps halfway to 0.725.
            aimMaterial.SetFloat("_Angle", Mathf.Lerp(thresholdDeg0, thresholdDeg180, weapon.ScatterAngle / 180));
            aimTransform.localScale = Vector3.one * (rangeRatio * weapon.Range);
            // Any running routine is stopped first so that two coroutines never rotate the marker
            // at once.
            if (aimRoutine != null)
            {
                StopCoroutine(aimRoutine);
            }
            // The rotation routine runs only while the marker is visible.
            aimRoutine = aim.enabled ? StartCoroutine(AimRoutine()) : null;
        }

        private IEnumerator AimRoutine()
        {
            while(true)
            {
                transform.rotation = Quaternion.LookRotation(weaponController.AimDirection);
                yield return null;
            }
        }
    }
}
