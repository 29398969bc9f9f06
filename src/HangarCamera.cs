/*
 * Orbits the camera around a pivot. Drags rotate the pivot and leave a velocity that keeps
 * spinning it after release, with pitch easing to zero and yaw settling at RotateSpeed.
 * MovePosition tweens camera and pivot to a preset and selects its LockRotation setting. Init must
 * run before the first Update, which reads that preset.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class HangarCamera : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
	[Serializable]
	public class CameraPositionParams
	{
		public CameraPositionType	Type;
		public Vector3				CameraPosition;
		public Vector3				CameraRotation;
		public Vector3				PointPosition;
		public Vector3				PointRotation;
		public bool					LockRotation = false;
	}

	public enum CameraPositionType
	{
		Center = 0,
		Left = 1,
		Right = 2,
		TopLeft = 3,
		TopRight = 4,
		HalfLeft = 5,
		HalfRight = 6
	}

	[SerializeField]
	private Transform			RotatePoint;
	[SerializeField]
	private Transform			CameraTransform;
	[SerializeField]
	private CameraPositionParams[]	CameraPositions;

	[SerializeField]
	private float Acceleration = 0.01f;
	[SerializeField]
	private float MaxSpeed = 20;
	[SerializeField]
	private float RotateSpeed = 2;
	[SerializeField]
	private float MinAngleX = -20;
	[SerializeField]
	private float MaxAngleX = 20;
	[SerializeField]
	private float DragKoef = 0.1f;
	[SerializeField]
	private float CameraSize = 0.2f;
	[SerializeField]
	private float MinDistance = 2;

	private bool		_isUse = false;
	private Vector3		_rotateVelocity = Vector3.zero;
	private float		_rotateVelositySign = 0;
	private float		_cameraDistance = 0;
	private Vector3		_cameraBasePosition;
	private Sequence	_movePositionSequence;
	private bool		_dragged;

	private CameraPositionParams _currentCameraPositionParams;

    public void Init()
	{
		_cameraDistance = (RotatePoint.position - CameraTransform.position).magnitude;
		_cameraBasePosition = CameraTransform.localPosition;
		_dragged = false;

		MovePosition(CameraPositionType.HalfRight);
	}

	void Update ()
	{
		// While a preset move is tweening, Update leaves the pivot and velocity alone.
		if (_movePositionSequence != null && _movePositionSequence.IsActive())
			return;



		if (_currentCameraPositionParams.LockRotation)
		{
			_rotateVelocity = Vector3.zero;
			CollisionCheck();
			return;
		}

		if (!_isUse)
		{
			// Pitch velocity loses Acceleration each frame and is set to zero once within one step
			// of it.
			if (Mathf.Abs(_rotateVelocity.x) > Acceleration)
				_rotateVelocity.x -= Acceleration * Mathf.Sign(_rotateVelocity.x);
			else
				_rotateVelocity.x = 0;
		
			// Yaw velocity steps by Acceleration toward RotateSpeed with its own sign, so a
			// release at 5 slows to 2 with the defaults. Mathf.Sign(0) is 1, so a zero velocity
			// heads for +RotateSpeed.
			_rotateVelositySign = Mathf.Sign(_rotateVelocity.y);
			if (Mathf.Abs(_rotateVelocity.y - RotateSpeed * _rotateVelositySign) > Acceleration)
				_rotateVelocity.y -= Acceleration / Mathf.Sign(_rotateVelocity.y - RotateSpeed * _rotateVelositySign);
			else
				_rotateVelocity.y = RotateSpeed * _rotateVelositySign;

			RotatePoint.localEulerAngles += _rotateVelocity * Time.unscaledDeltaTime;
			CheckAngle();
			CollisionCheck();
		}
		else 
		{
			// While pressed, velocity halves on each frame without a drag event, so holding still
			// brings the spin to rest.
			if (!_dragged)
				_rotateVelocity *= 0.5f;
			else
				_dragged = false;
		}
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_currentCameraPositionParams.LockRotation)
			return;

		// Vertical drag becomes pitch and horizontal drag becomes yaw, scaled by DragKoef over
		// screen width; the step's length is then clamped to MaxSpeed.
		Vector3 rotateVelocity = (new Vector3(-eventData.delta.y, eventData.delta.x, 0)) * DragKoef/Screen.width;

		if (rotateVelocity.magnitude > MaxSpeed)
			rotateVelocity *= MaxSpeed / rotateVelocity.magnitude;
		RotatePoint.localEulerAngles += rotateVelocity;
		CheckAngle();
		CollisionCheck();
		// Velocity becomes the average of its old value and this step converted to degrees per
		// second.
		_rotateVelocity = _rotateVelocity * 0.5f + rotateVelocity * 0.5f * (1f / Time.deltaTime);
		_dragged = true;
	}

	private void CheckAngle()
	{
		Vector3 angle = RotatePoint.localEulerAngles;
		angle = Default.Utils.Utils.NormolizedAngle(angle);
		// Only pitch is clamped, to MinAngleX..MaxAngleX after NormolizedAngle; yaw stays free.
		if (angle.x < MinAngleX)
			angle.x = MinAngleX;
		else if (angle.x > MaxAngleX)
			angle.x = MaxAngleX;
		RotatePoint.localEulerAngles = angle;
	}

	private void CollisionCheck()
	{
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		_isUse = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		_isUse = false;
	}

	public void MovePosition(CameraPositionType positionType)
	{
		if (_movePositionSequence != null)
			_movePositionSequence.Kill();

		// An unknown type kills the running move and leaves the current preset unchanged.
		for (int i = 0; i < CameraPositions.Length; i++)
		{
			if (CameraPositions[i].Type == positionType)
			{
				_movePositionSequence = DOTween.Sequence();
				// All four tweens are joined and take 1 s; _cameraBasePosition is tweened and
				// copied to the camera on each step.
				_movePositionSequence.Append(DOTween.To(() => _cameraBasePosition, (x) =>
				{
					_cameraBasePosition = x;
					CameraTransform.localPosition = _cameraBasePosition;
				}, CameraPositions[i].CameraPosition, 1));
				_movePositionSequence.Join(CameraTransform.DOLocalRotate(CameraPositions[i].CameraRotation, 1));
				_movePositionSequence.Join(RotatePoint.DOLocalMove(CameraPositions[i].PointPosition, 1));
				_movePositionSequence.Join(RotatePoint.DOLocalRotate(CameraPositions[i].PointRotation, 1));
				_movePositionSequence.Play();
				_currentCameraPositionParams = CameraPositions[i];
				break;
			}
		}
	}
}
