/*
 * Turns a preview pivot around its vertical axis with horizontal drags, and treats a pointer click
 * as opening the unit selector unless the pointer has moved too far. Init must be given the pivot
 * before any drag, because OnDrag writes to it directly.
 */
using Hangar.UnitsSelector;
using UnityEngine;
using UnityEngine.EventSystems;
using Dordevel;
using Dordevel.UI;

namespace Hangar
{
    public class UnitRotation : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
    {
        [SerializeField]
        private float rotateSensitive = 1;
        [SerializeField]
        private float clickSensitive = 0.05f;

        private Transform place;

        private Vector3 angle;
        private float dragDelta;

        public void Init(Transform place)
        {
            this.place = place;
            angle = Vector3.zero;
            place.localEulerAngles = angle;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Movement is measured in fractions of the screen, so dragging across the full screen
            // width turns the pivot by rotateSensitive degrees, which is 1 degree at the default.
            float dx = eventData.delta.x / Screen.width;
            dragDelta += Mathf.Abs(dx) + Mathf.Abs(eventData.delta.y / Screen.height);
            angle.y -= dx * rotateSensitive;
            place.localEulerAngles = angle;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            dragDelta = 0;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            dragDelta = 0;
        }

        private void OnClick()
        {
            ScreenController.Show<UnitsSelectorScreen>();
            SoundManager.PlayClick();
            Amplitude.Instance.logEvent("units_click", new System.Collections.Generic.Dictionary<string, object>() { { "from", "camera" } });
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only while the drag's summed x and y movement stays below the
            // threshold; at the default 0.05, moving a tenth of the screen width cancels it.
            if (dragDelta < clickSensitive)
            {
                OnClick();
            }
        }
    }
}
