// Stand-in for Unity's UnityEngine.Transform and RectTransform: hierarchy, local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Vector3 m_LocalPosition;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        internal virtual void CopyFrom(Transform t)
        {
            m_LocalPosition = t.m_LocalPosition;
            m_LocalRotation = t.m_LocalRotation;
            m_LocalScale = t.m_LocalScale;
        }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = (m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value).normalized;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p) => Divide(Quaternion.Inverse(rotation) * (p - position), lossyScale);

        static Vector3 Divide(Vector3 a, Vector3 s) =>
            new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);

        /// <summary>Rotates by Euler angles in local space.</summary>
        public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers);

        public Transform parent { get => m_Parent; set => SetParent(value, true); }

        public Transform root
        {
            get
            {
                var t = this;
                while (!(t.m_Parent is null)) t = t.m_Parent;
                return t;
            }
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];
        public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();
        public int GetSiblingIndex() => m_Parent is null ? RootIndex() : m_Parent.m_Children.IndexOf(this);

        int RootIndex()
        {
            int i = 0;
            foreach (var go in EngineLoop.s_Objects)
            {
                if (go.m_Transform == this) return i;
                if (go.m_Transform.m_Parent is null && go.m_Scene == m_GameObject.m_Scene) i++;
            }
            return 0;
        }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent is null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; !(t is null); t = t.m_Parent) if (t == parent) return true;
            return false;
        }

        /// <summary>Finds a child by name or by a path such as "Child/Grandchild".</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in t.m_Children) if (c.m_GameObject.m_Name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (!(parent is null) && parent.IsChildOf(this)) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            SetParentRaw(parent);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                m_LocalScale = m_Parent is null ? ws : Divide(ws, m_Parent.lossyScale);
            }
        }

        /// <summary>Links into the new parent keeping local values; moves scene and runs activation changes.</summary>
        internal void SetParentRaw(Transform parent)
        {
            var go = m_GameObject;
            bool was = go.IsRunning;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            var scene = parent?.m_GameObject.m_Scene;
            if (scene != null && scene != go.m_Scene) go.MoveToScene(scene);
            EngineLoop.HierarchyChanged(go, was);
        }
    }

    /// <summary>Plain model: anchoredPosition is localPosition.xy; rect is (-pivot*sizeDelta, sizeDelta).</summary>
    public sealed class RectTransform : Transform
    {
        [NonSerialized] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [NonSerialized] Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [NonSerialized] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [NonSerialized] Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal override void CopyFrom(Transform t)
        {
            base.CopyFrom(t);
            if (!(t is RectTransform r)) return;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_Pivot = r.m_Pivot;
            m_SizeDelta = r.m_SizeDelta;
        }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }

        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 max = offsetMax;
                m_SizeDelta = max - value;
                anchoredPosition = value + Vector2.Scale(m_SizeDelta, m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 min = offsetMin;
                m_SizeDelta = value - min;
                anchoredPosition = min + Vector2.Scale(m_SizeDelta, m_Pivot);
            }
        }

    }
}
