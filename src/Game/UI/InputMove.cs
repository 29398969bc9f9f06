/*
 * A movement stick that claims one pointer at a time, follows it through drag events, and snaps
 * back to its starting spot when that pointer lifts or the control is disabled. Init must run
 * after layout, because Reset returns the ring to the position Init saved.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.UI
{
	public class InputMove : InputJoystick, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField, Range(0.1f, 10)]
		private float directionPower = 1;

		public override Vector2 Direction
		{
			get
			{
				// Pin offset over radius, plus the keyboard axes. Magnitudes above 1 are
				// normalised, and smaller ones are raised to directionPower, so with power 2 a
				// half-pushed stick gives 0.25. Below 0.001 the result is zero.
				Vector2 direction = (joystickPin.anchoredPosition - joystickArea.anchoredPosition) / JoystickRadius
						   + new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
				float d = direction.magnitude;
				return d > 1 ? direction / d : (d > 0.001f ? direction * Mathf.Pow(d, directionPower - 1) : Vector2.zero);
			}
		}

		public const string AssetPath = "UI/InputMove";

        Vector2 initialJoystickPosition;

        bool interactable = true;
		public bool Interactable
		{
			get { return interactable; }
			set {
				interactable = value;
				if (!value) Reset();
			}
		}

		/// <summary>
		/// int.MinValue means no finger owns the stick.
		/// </summary>
		private int fingerId = int.MinValue;

		public bool IsUse
		{
			get { return fingerId != int.MinValue; }
		}

		protected override void Awake()
		{
			base.Awake();
		}

        public void Init()
        {
			initialJoystickPosition = joystickArea.anchoredPosition;
        }

		public void Reset()
		{
			fingerId = int.MinValue;
			joystickArea.anchoredPosition = initialJoystickPosition;
			joystickPin.anchoredPosition = joystickArea.anchoredPosition;
		}

		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (!interactable)
			{
				Reset();
				return;
			}
			// A second finger is ignored while one already owns the stick.
			if (IsUse) return;
            fingerId = eventData.pointerId;
            var localPosition = ScreenToRect(eventData.position);
            if (!LockCenter)
            {
                joystickArea.anchoredPosition = ClampToRect(localPosition);
            }
            UpdateJoystick(localPosition);
		}

		public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (fingerId != eventData.pointerId) return;
			UpdateJoystick(ScreenToRect(eventData.position));
		}

		public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (fingerId != eventData.pointerId) return;
			UpdateJoystick(ScreenToRect(eventData.position));
		}

		public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (fingerId != eventData.pointerId) return;
			// Both end-drag and pointer-up reset; whichever arrives second finds fingerId cleared
			// and returns.
			Reset();
		}

		public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (fingerId != eventData.pointerId) return;
			Reset();
		}
	}
}
