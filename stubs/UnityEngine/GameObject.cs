// Stand-in for Unity's UnityEngine.GameObject: components, active state, tags, layers, Find and messages.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal SceneData m_Scene;
        internal bool m_ActiveSelf = true;
        internal int m_Layer;
        internal string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, SceneManager.s_Active) { }

        /// <summary>A game object in the given scene; null scene: outside every scene (a prefab).</summary>
        internal GameObject(string name, SceneData scene)
        {
            m_Name = name;
            m_Transform = new Transform();
            Attach(m_Transform);
            if (scene != null) MoveToScene(scene);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is stored here, while Unity's layer setter accepts only 0 to 31 and logs an
        /// error for other values.
        /// </summary>
        public int layer { get => m_Layer; set => m_Layer = value; }
        /// <summary>
        /// The tag can only be read in this stub; Unity's GameObject.tag also has a setter.
        /// </summary>
        public string tag => m_Tag;
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_Transform; !(t is null); t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        /// <summary>In a loaded scene and not destroyed: receives messages.</summary>
        internal bool IsLive => m_Scene != null && m_Scene.loaded && !m_Destroyed;
        internal bool IsRunning => IsLive && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool was = IsRunning;
            m_ActiveSelf = value;
            EngineLoop.HierarchyChanged(this, was);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        /// <summary>Puts this object and its children in a scene; those that come alive get Awake/OnEnable.</summary>
        internal void MoveToScene(SceneData scene)
        {
            bool was = IsRunning;
            SetSceneDeep(this, scene);
            EngineLoop.HierarchyChanged(this, was);
        }

        static void SetSceneDeep(GameObject go, SceneData scene)
        {
            if (go.m_Scene == null && scene != null) EngineLoop.s_Objects.Add(go);
            else if (go.m_Scene != null && scene == null) EngineLoop.s_Objects.Remove(go);
            go.m_Scene = scene;
            foreach (var c in go.m_Transform.m_Children) SetSceneDeep(c.m_GameObject, scene);
        }

        /// <summary>Replaces the Transform with a RectTransform, keeping hierarchy and position.</summary>
        internal void EnsureRectTransform()
        {
            if (m_Transform is RectTransform) return;
            var old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.CopyFrom(old);
            rt.m_Parent = old.m_Parent;
            if (!(old.m_Parent is null)) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            old.m_Children.Clear();
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) { EnsureRectTransform(); return m_Transform; }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.FullName + ".");
                return null;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1 })
                {
                    if (req == null || req.IsAbstract) continue;
                    if (req == typeof(RectTransform)) EnsureRectTransform();
                    else if (GetComponent(req) is null) AddComponent(req);
                }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            Serializer.ApplyDefaults(c);
            if (c is Behaviour b && IsRunning) { b.DoAwake(); b.DoEnable(); }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components) if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in m_Transform.m_Children)
            {
                var found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_Components) if (c is T t) list.Add(t);
            foreach (var child in m_Transform.m_Children) child.m_GameObject.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = m_Transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                var found = t.m_GameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default;
        }

        /// <summary>Finds an active object by name, or by path ("Parent/Child", "/Root/Child").</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string path = rooted ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            foreach (var go in EngineLoop.s_Objects.ToArray())
            {
                if (!go.IsRunning) continue;
                if (slash < 0)
                {
                    if (go.m_Name == path && (!rooted || go.m_Transform.m_Parent is null)) return go;
                    continue;
                }
                if (go.m_Name != path.Substring(0, slash) || (rooted && !(go.m_Transform.m_Parent is null))) continue;
                var t = go.m_Transform.Find(path.Substring(slash + 1));
                if (!(t is null) && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        /// <summary>Calls the named method on every MonoBehaviour of this object (by reflection).</summary>
        public void SendMessage(string methodName) => SendMessage(methodName, null);

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (var c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var m = EngineLoop.FindMethod(c.GetType(), methodName, value == null ? null : value.GetType());
                if (m == null) continue;
                received = true;
                EngineLoop.Call(c, m, value);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls a message (e.g. OnTriggerEnter) on every awoken MonoBehaviour (disabled ones too, as Unity does for triggers) of this object that declares it.</summary>
        internal void InvokeMessage(string name, object arg)
        {
            foreach (var c in m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || !mb.m_Awoken || mb.m_Destroyed) continue;
                var m = EngineLoop.FindMethod(c.GetType(), name, arg?.GetType());
                if (m != null) EngineLoop.Call(c, m, arg);
            }
        }
    }
}
