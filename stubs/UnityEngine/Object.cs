// Stand-in for Unity's UnityEngine.Object: names, fake null, Destroy, DontDestroyOnLoad, Find and Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        [NonSerialized] internal string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] readonly int m_InstanceId = ++s_NextId;

        public string name
        {
            get => this is Component c && !(c.m_GameObject is null) ? c.m_GameObject.m_Name : m_Name;
            set { if (this is Component c && !(c.m_GameObject is null)) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        public static implicit operator bool(Object exists) => !(exists is null) && !exists.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            if (x is null) return y is null || y.m_Destroyed;
            if (y is null) return x.m_Destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);
        public override bool Equals(object other) => other is null ? m_Destroyed : other is Object o && this == o;
        public override int GetHashCode() => m_InstanceId;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Destroys the object at the end of the frame (OnDisable, OnDestroy).</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            if (!EngineLoop.s_PendingDestroy.Contains(obj)) EngineLoop.s_PendingDestroy.Add(obj);
        }

        /// <summary>Moves the object's root into the scene that survives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_GameObject;
            if (go is null || go.m_Destroyed) return;
            // Any object of a hierarchy moves its whole root here, without the warning Unity logs
            // when the target is not a root object.
            go.transform.root.gameObject.MoveToScene(SceneManagement.SceneManager.s_DontDestroy);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var o in EngineLoop.FindAll(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        /// <summary>With includeInactive, also those on inactive objects of loaded scenes (never prefabs).</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var list = new List<T>();
            foreach (var o in EngineLoop.FindAll(typeof(T), includeInactive)) list.Add((T)o);
            return list.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, default, default);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, default, default);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, null, true, position, rotation);

        static Object Clone(Object original, Transform parent, bool setWorld, Vector3 position, Quaternion rotation)
        {
            if (original is null || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                Serializer.CopyInto(original, copy, null);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject src = original as GameObject ?? ((Component)original).m_GameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject clone = CloneTree(src, map, pairs);
            foreach (var (from, to) in pairs) Serializer.CopyInto(from, to, map);
            clone.m_Name = src.m_Name + "(Clone)";
            if (!(parent is null))
            {
                clone.transform.m_Parent = parent;
                parent.m_Children.Add(clone.transform);
            }
            else if (!setWorld && !(src.transform.m_Parent is null))
            {
                setWorld = true;
                position = src.transform.position;
                rotation = src.transform.rotation;
            }
            if (setWorld) { clone.transform.position = position; clone.transform.rotation = rotation; }
            var scene = parent is null ? SceneManagement.SceneManager.s_Active : parent.gameObject.m_Scene ?? SceneManagement.SceneManager.s_Active;
            clone.MoveToScene(scene);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.m_Name, (SceneManagement.SceneData)null);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Layer = src.m_Layer;
            go.m_Tag = src.m_Tag;
            if (src.transform is RectTransform) go.EnsureRectTransform();
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(nc);
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                map[c] = nc;
                pairs.Add((c, nc));
            }
            foreach (var child in src.transform.m_Children)
            {
                var cc = CloneTree(child.gameObject, map, pairs);
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }
    }
}
