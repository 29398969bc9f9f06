/*
 * Turns touches into weapon use. A press on a shoot button selects that weapon and prepares it; a
 * press elsewhere falls back to the Basic button. A drag past the hold time and distance aims an
 * aimable weapon, and release fires or cancels. The AimingFinger setter shows the joystick only
 * while aiming and hides the selected button meanwhile. Buttons pair with weapons by array index
 * equal to the purpose's numeric value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static Weapon;
using Game.Unit;

namespace Game.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class InputWeapon : InputJoystick, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		public const string AssetPath = "UI/InputWeapon";

		[SerializeField, Range(0, 0.999f)] protected float sencetive = 0.9f;
		[SerializeField, Range(0, 1)] protected float holdTime = 0.1f;

		public WeaponController WeaponController { get; private set; }

		[SerializeField] InputShootButton[] shootButtons;
		Vector2 startPosition;
		float startTime;
		private const int AimingFingerNone = int.MinValue;
		int aimingFinger = AimingFingerNone;
		InputShootButton aimingButton;

		/// <summary>
		/// Aiming is read after the new value is stored, so visibility follows the new finger.
		/// </summary>
		private int AimingFinger
		{
			get { return aimingFinger; }
			set 
			{ 
				aimingFinger = value;
				var show = Aiming;
				joystickArea.gameObject.SetActive(show);
				joystickPin.gameObject.SetActive(show);
				for(int i = 0; i < shootButtons.Length; i++)
					shootButtons[i].gameObject.SetActive(!show || shootButtons[i] != aimingButton);
			}
		}

		private bool Aiming
		{
			get { 
				Weapon weapon = AimingButton ? WeaponController.GetWeapon(AimingButton.Purpose) : null;
				return aimingFinger != AimingFingerNone && weapon != null && weapon.Aimable;
			}
		}

		private InputShootButton AimingButton
		{
			get { return aimingButton; }
			set
			{
				if(aimingButton) aimingButton.IsSelected = false;
				aimingButton = value;
				if(aimingButton) aimingButton.IsSelected = true;
			}
		}

		public override Vector2 Direction
		{
			get
			{
				return Vector2.ClampMagnitude((joystickPin.anchoredPosition - joystickArea.anchoredPosition) / JoystickRadius, 1);
			}
		}

		public bool IsDragging { get; private set; }

		public void Init(WeaponController weaponController)
		{
			WeaponController = weaponController;
			foreach (KeyValuePair<Purpose, Weapon> pair in weaponController.Weapons)
			{
				int purposeIndex = (int)pair.Key;
				// Purposes with no slot in shootButtons are skipped, and their buttons are never
				// initialised.
				if (purposeIndex < 0 || shootButtons.Length <= purposeIndex)
					continue;

				InputShootButton button = shootButtons[purposeIndex];
				button.Init(this);
			}
			// Assigning the current value runs the setter once, so the joystick and buttons start
			// in the right visible state.
			AimingFinger = AimingFinger;
		}

		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (aimingFinger != AimingFingerNone) return;

			// Find buttons
			AimingButton = null;
			for (int i = 0; i < shootButtons.Length; ++i)
			{
				// A later button that contains the touch still replaces the Basic fallback and
				// ends the search.
				if (shootButtons[i].IsVisible && RectTransformUtility.RectangleContainsScreenPoint(shootButtons[i].RectTransform, eventData.position))
				{
					AimingButton = shootButtons[i];
					break;
				}
				// A touch missing every button falls back to the first Basic button, so tapping
				// anywhere fires the main weapon.
				if (AimingButton == null && shootButtons[i].Purpose == Purpose.Basic) // Try catch first main purpose
					AimingButton = shootButtons[i];
			}

			if (AimingButton == null || !AimingButton.IsVisible) return;

			startPosition = eventData.position;
			startTime = Time.realtimeSinceStartup;
			AimingFinger = eventData.pointerId;
			IsDragging = false;
			joystickArea.anchoredPosition = ClampToRect(ScreenToRect(eventData.position));
			UpdateJoystick(ScreenToRect(eventData.position));
			WeaponController.PrepareWeapon(AimingButton.Purpose, true);
		}

		public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// Drags are ignored until holdTime seconds have passed and the pointer has moved more
			// than the ring width in screen pixels times sencetive. For example, width 200, canvas
			// scale 0.5 and 0.9 give 90 pixels.
			if (AimingFinger != eventData.pointerId 
				|| Time.realtimeSinceStartup - startTime < holdTime 
				|| (startPosition - eventData.position).magnitude < joystickArea.rect.width * CanvasScale * sencetive)
				return;

			IsDragging = true;

			UpdateJoystick(ScreenToRect(eventData.position));
			WeaponController.AimDirection = Aiming ? CameraToWorld(Direction) : Vector3.zero;
		}

		public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// When pointer-up follows, it finds AimingFinger cleared and returns.
			OnPointerUp(eventData);
		}

		public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (AimingFinger != eventData.pointerId) return;

			// The shot is cancelled only when no aiming happened and the finger lifted outside the
			// button. AimingButton is always set together with AimingFinger, so it is non-null
			// here.
			bool cancelShot = !Aiming && !RectTransformUtility.RectangleContainsScreenPoint(AimingButton.RectTransform, eventData.position);
			if (!cancelShot)
			{
				UpdateJoystick(ScreenToRect(eventData.position));
				// A tap without a drag fires with a zero direction.
				WeaponController.Shoot(AimingButton.Purpose, IsDragging ? CameraToWorld(Direction) : Vector3.zero);
			}
			WeaponController.PrepareWeapon(AimingButton.Purpose, false);
			AimingFinger = AimingFingerNone;
			AimingButton = null;
			IsDragging = false;
		}

		public void Show(Weapon.Purpose purpose, bool show)
		{
			for(int i = 0; i < shootButtons.Length; i++)
				if(shootButtons[i].Purpose == purpose)
					shootButtons[i].IsVisible = show;
		}
	}
}
