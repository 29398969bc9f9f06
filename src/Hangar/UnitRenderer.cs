/*
 * Builds a still preview of one unit under a pivot transform and draws it through its own camera
 * into a render texture that UI can display. Show replaces any previous preview, strips physics,
 * body animation and weapon control from the new unit object, and resets the pivot to 180 degrees.
 * Rotate then turns that pivot by drag amounts.
 */
using Game.Unit;
using PlayerInfo;
using UnityEngine;

namespace Hangar
{
	public class UnitRenderer : MonoBehaviour
	{
		[SerializeField]
		private Transform unitPosition = null;
		[SerializeField]
		private Camera camera;

		private Vector3 angle;

		private UnitObject unitObject;
		private RenderTexture texture;

		public void Show(Units.Unit unit)
		{
			if (unitObject != null)
			{
				Destroy(unitObject.gameObject);
			}

			angle.y = 180;
			unitPosition.transform.localEulerAngles = angle;

			unitObject = UnitObject.Create("UnitUpgrade", unit.Info, unit.Level);
			Destroy(unitObject.UnitPhysics.Body);
			Destroy(unitObject.UnitPhysics);
			Destroy(unitObject.GetComponentInChildren<BodyAnimator>());
			unitObject.UnitController.IsActive = false;
			unitObject.WeaponController.enabled = false;

			unitObject.transform.SetParent(unitPosition);
			unitObject.transform.localPosition = Vector3.zero;
			unitObject.transform.localEulerAngles = Vector3.zero;
			unitObject.transform.localScale = Vector3.one;
			unitObject.UnitRenderer.SetInvisible(false);

			Default.Utils.Utils.SetLayer(unitObject.gameObject, 15);

			// Only on the first show, a texture is created from the camera's assigned one and put
			// in its place, so each renderer draws into its own texture; later shows reuse it.
			if (texture == null)
			{
				texture = new RenderTexture(camera.targetTexture);
				camera.targetTexture = texture;
			}
		}

		public UnitObject UnitObject
		{
			get
			{
				return unitObject;
			}
		}

		public RenderTexture Texture
		{
			get
			{
				return texture;
			}
		}

		public void Rotate(float angle)
		{
			this.angle.y -= angle;
			unitPosition.transform.localEulerAngles = this.angle;
		}
	}
}
