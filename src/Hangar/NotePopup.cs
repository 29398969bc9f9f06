/*
 * Small tooltip held as a singleton that is found or created lazily. Show places the field at a
 * position plus an offset scaled by the canvas scale factor, takes the pivot from Allow, sets the
 * text, sizes the field to it and scales it in over 0.15 s. While it is shown, Update waits 0.1 s
 * of unscaled time, then hides it on any key press or click by scaling it out and deactivating it.
 * HideStatic does the same on demand.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Hangar
{
	public class NotePopup : MonoBehaviour
	{
		[SerializeField] private Canvas canvas;
		[SerializeField] private Text message;
		[SerializeField] private RectTransform field;
		[SerializeField] private RectTransform arrow;
		[SerializeField] private float maxWidth;

		[SerializeField] private Vector3 testOffset;

		private static NotePopup instance;
		private Tween showTween;
		/// <summary>
		/// True from ShowMessage until Hide; Update does nothing while it is false.
		/// </summary>
		private bool isActive;
		private float hideDelay;

		private static void Init()
		{
			if (instance != null)
			{
				return;
			}

			instance = FindObjectOfType<NotePopup>();
			if (instance == null)
			{
				instance = Instantiate(Resources.Load<NotePopup>("NotePopup"));
			}
		}

		public static void Show(Vector3 position, Vector3 offset, Allow allow, string message)
		{
			Init();

			instance.ShowMessage(position, offset, allow, message);
		}

		private void ShowMessage(Vector3 position, Vector3 offset, Allow allow, string message)
		{
			gameObject.SetActive(true);

			SetAllow(allow);

			field.position = position + (offset + testOffset)*canvas.scaleFactor;
			this.message.text = message;

			// Sizes the field now and again one frame later.
			StartCoroutine(ResizeFieldRoutine());

			field.localScale = Vector3.zero;
			isActive = true;
			// A press within the first 0.1 s does not close the note.
			hideDelay = 0.1f;

			if (showTween != null)
			{
				showTween.Kill();
			}
			showTween = field.DOScale(1, 0.15f);
		}

		private System.Collections.IEnumerator ResizeFieldRoutine()
		{
			ResizeField();

			yield return null;

			ResizeField();
		}

		private void ResizeField()
		{
			float wantedWidth = message.preferredWidth;
			float height = message.preferredHeight;

			// Example with maxWidth 400: a preferred width of 900 gives 3 rows and width 400, and
			// 300 gives 1 row and width 300. The height is the text's preferred height plus 60.
			int rows = Mathf.CeilToInt(wantedWidth/maxWidth);

			float width = rows > 1 ? maxWidth : wantedWidth;

			field.sizeDelta = new Vector2(width, height + 60);
		}

		private void SetAllow(Allow allow)
		{
			switch (allow)
			{
				case Allow.Center: field.pivot = new Vector2(0.5f, 0.5f); break;
				case Allow.LeftTop: field.pivot = new Vector2(0, 1); break;
				case Allow.RightTop: field.pivot = new Vector2(1, 1); break;
				case Allow.LeftBottom: field.pivot = new Vector2(0, 0); break;
				case Allow.RightBottom: field.pivot = new Vector2(1, 0); break;
				case Allow.LeftCenter: field.pivot = new Vector2(0, 0.5f); break;
				case Allow.RightCenter: field.pivot = new Vector2(1, 0.5f); break;
				case Allow.CenterTop: field.pivot = new Vector2(0.5f, 1); break;
				case Allow.CenterBottom: field.pivot = new Vector2(0.5f, 0); break;
			}
		}

		private void OnDestroy()
		{
			// Cleared so the next Show finds or creates a new instance.
			instance = null;
		}

		private void Hide()
		{
			isActive = false;

			if (showTween != null)
			{
				showTween.Kill();
			}
			showTween = field.DOScale(0, 0.15f);
			showTween.onComplete = () =>
			{
				gameObject.SetActive(false);
			};
		}

		private void Update()
		{
			if (!isActive)
			{
				return;
			}

			// Unscaled time, so the delay also runs while timeScale is 0.
			hideDelay -= Time.unscaledDeltaTime;

			if (hideDelay <= 0 && Input.anyKeyDown)
			{
				Hide();
			}
		}

		public static void HideStatic()
		{
			if (instance != null)
			{
				instance.Hide();
			}
		}

		public enum Allow
		{
			Center,
			LeftTop,
			RightTop,
			LeftBottom,
			RightBottom,
			LeftCenter,
			RightCenter,
			CenterTop,
			CenterBottom,
		}
	}
}
