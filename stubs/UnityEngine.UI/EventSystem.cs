// Stand-in for Unity's UnityEngine.EventSystems (EventSystem with the graphic raycast, PointerEventData, RaycastResult, pointer handler interfaces).
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        /// <summary>
        /// Fixed at 0 with no setter, unlike Unity, where input modules set it per touch or mouse
        /// button.
        /// </summary>
        public int pointerId { get; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private static EventSystem s_Current;

        // The last enabled EventSystem; one is made on demand when the scene has none.
        public static EventSystem current
        {
            get
            {
                // Unity returns null here when no EventSystem is enabled.
                if (s_Current == null) s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Current;
            }
        }

        private void OnEnable() { s_Current = this; }
        private void OnDisable() { if (s_Current == this) s_Current = null; }

        // Every active, enabled raycast-target graphic under the point whose CanvasGroups block raycasts, topmost
        // (latest in hierarchy order) first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var hits = new List<(Graphic g, int rootIndex, int rootOrder, List<int> path)>();
            var roots = new List<Transform>();
            foreach (var g in FindObjectsOfType<Graphic>())
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null
                    || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position) || !GroupsAllow(g.transform)) continue;
                var path = new List<int>();
                Transform t = g.transform;
                for (; t.parent != null; t = t.parent) path.Insert(0, t.GetSiblingIndex());
                if (!roots.Contains(t)) roots.Add(t);
                hits.Add((g, t.GetSiblingIndex(), roots.IndexOf(t), path));
            }
            // Order comes only from the hierarchy: root sibling index, then each sibling index
            // down the path, the deeper object first on a tie; Unity instead orders by raycaster,
            // canvas sorting order and graphic depth.
            hits.Sort((a, b) =>
            {
                int c = b.rootIndex.CompareTo(a.rootIndex);
                if (c == 0) c = b.rootOrder.CompareTo(a.rootOrder);
                for (int i = 0; c == 0 && i < a.path.Count && i < b.path.Count; i++) c = b.path[i].CompareTo(a.path[i]);
                return c != 0 ? c : b.path.Count.CompareTo(a.path.Count);
            });
            foreach (var h in hits) raycastResults.Add(new RaycastResult { gameObject = h.g.gameObject });
        }

        private static bool GroupsAllow(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return false;
            }
            return true;
        }
    }
}
