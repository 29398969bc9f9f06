/*
 * Base for on-screen joysticks. Subclasses supply Direction from a pin's offset against a ring
 * area. This class keeps the pin inside the ring, drags the ring after the finger, clamps it
 * inside the control, and converts points and stick directions into canvas and world space. The
 * saved LockCenter setting stops the ring from moving.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dordevel;
using Game.Unit;

namespace Game.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class InputJoystick : MonoBehaviour 
	{
		const string keyLockCenter = "InputMove_LockCenter";

		[SerializeField, Range(0.5f, 5)] float MaxOffsetRatio = 1;
		[SerializeField] protected RectTransform joystickArea;
		[SerializeField] protected RectTransform joystickPin;

		public Vector3 WorldDirection
		{
			get { return CameraToWorld(Direction); }
		}

		public static bool LockCenter
		{
			get { return SavePrefs.GetInt(keyLockCenter) != 0; }
			set { SavePrefs.SetInt(keyLockCenter, value ? 1 : 0); }
		}

		// Abstract
		public abstract Vector2 Direction { get; }

		// Properties
		protected float JoystickRadius // in Canvas!
		{
			// Half the mean of the area's width and height in canvas units; a 200 by 120 area
			// gives (200 + 120) * 0.25 = 80.
			get { 
				return (joystickArea.rect.width + joystickArea.rect.height) * 0.25f; 
			}
		}

		protected float JoystickMaxOffset
		{
			get {
				// The area's diagonal times MaxOffsetRatio; a 200 by 200 area at ratio 1 allows
				// about 283 units.
				return joystickArea.rect.size.magnitude * MaxOffsetRatio;
			}
		}

		protected RectTransform rectTransform;
		protected RectTransform canvasScaler;

        protected float CanvasScale
		{
			get
			{
				return canvasScaler ? canvasScaler.transform.localScale.x : 1;
			}
		}

		protected virtual void Awake()
		{
			rectTransform = GetComponent<RectTransform>();
			// A CanvasScaler must exist on this object or one of its parents, or this throws.
			canvasScaler = GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
		}

		// Methods
		protected void UpdateJoystick(Vector2 rectPosition)
		{
			// The pin jumps to the touch. If it ends up past the max offset and the center is not
			// locked, the ring moves so that it trails the pin by exactly that offset, is clamped
			// inside the control, and the offset is recomputed. The pin is then pulled back onto
			// the ring's radius.
			joystickPin.anchoredPosition = rectPosition;
			Vector2 offset = joystickPin.anchoredPosition - joystickArea.anchoredPosition;
			if (offset.magnitude > JoystickMaxOffset && !LockCenter)
			{
				joystickArea.anchoredPosition = joystickPin.anchoredPosition - offset.normalized * JoystickMaxOffset;
				joystickArea.anchoredPosition = ClampToRect(joystickArea.anchoredPosition);
				offset = joystickPin.anchoredPosition - joystickArea.anchoredPosition;
			}
			if (offset.magnitude > JoystickRadius)
			{
				joystickPin.anchoredPosition = joystickArea.anchoredPosition + offset.normalized * JoystickRadius;
			}
		}

		protected Vector2 ScreenToRect(Vector2 screenPosition)
		{
			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPosition, null, out localPoint);
			return localPoint;
		}

		protected Vector2 ClampToRect(Vector2 position)
		{
			float radius = JoystickRadius;
			Rect rect = rectTransform.rect;
			// Keeps the whole ring inside the control; the range treats positions as measured from
			// the rect's lower-left corner.
			position.x = Mathf.Clamp(position.x, radius, rect.width - radius);
			position.y = Mathf.Clamp(position.y, radius, rect.height - radius);
			return position;
		}

		protected Vector3 CameraToWorld(Vector2 direction)
		{
			Transform camTransform = (Camera.main ?? Camera.allCameras[0]).transform;
			// Averaging forward with up keeps a horizontal component even when the camera looks
			// steeply down; after flattening, pushing the stick up moves along the ground away
			// from the camera.
			Vector3 forward = (camTransform.forward + camTransform.up) * 0.5f;
			Vector3 right = camTransform.right;
			forward.y = right.y = 0;
			forward.Normalize();
			right.Normalize();
			return right * direction.x + forward * direction.y;
		}
	}
}
