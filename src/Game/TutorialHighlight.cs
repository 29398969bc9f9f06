/*
 * A blinking UI marker that the tutorial moves over a target element; it hides itself when the
 * player presses on it. The colour loop runs from Awake onward, and OnEnable and OnDisable show or
 * hide the graphic as the component is switched on or off.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game
{
	public class TutorialHighlight : MonoBehaviour
	{
		[SerializeField, Range(0.1f, 10f)] float blinkColorDuration = 0.5f;
		[SerializeField] Color[] blinkColors;
		[SerializeField] Graphic graphic;
		RectTransform rectTransform;

		void Awake()
		{
			rectTransform = GetComponent<RectTransform>();

			// Starting on the last colour makes the loop seamless, because each pass ends on that
			// colour.
			graphic.color = blinkColors[blinkColors.Length - 1];
			Sequence sequence = DOTween.Sequence();
			for (var i = 0; i < blinkColors.Length; i++)
				sequence.Append(graphic.DOColor(blinkColors[i], blinkColorDuration));
			sequence.SetLoops(-1);
			sequence.Play();

			// Disabling the component here runs OnDisable, so the graphic starts hidden.
			enabled = false;
		}

		public void Show(RectTransform place)
		{
			if (place == null) return;

			rectTransform.position = place.position;

			enabled = true;
		}

		void Update()
		{
			// Any key or mouse press raycasts the UI at the mouse position, and a hit on this
			// object hides the highlight.
			if (Input.anyKeyDown)
			{
				EventSystem ev = EventSystem.current;
				var raycastResults = new List<RaycastResult>();
				ev.RaycastAll(new PointerEventData(ev) { position = Input.mousePosition }, raycastResults);

				for (int i = 0; i < raycastResults.Count; i++)
				{
					if (raycastResults[i].gameObject == gameObject)
					{
						enabled = false;
						return;
					}
				}
			}
		}

		void OnEnable()
		{
			if (graphic)
				graphic.enabled = true;
		}

		void OnDisable()
		{
			if (graphic)
				graphic.enabled = false;
		}
	}
}
