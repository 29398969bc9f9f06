// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (messages by reflection, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.m_Transform;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool m_Enabled = true;
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_EnabledCalled;
        [NonSerialized] internal bool m_Started;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (value) DoEnable(); else DoDisable();
            }
        }

        /// <summary>True from OnEnable to OnDisable (enabled on an active object in a scene).</summary>
        public bool isActiveAndEnabled => m_EnabledCalled && !m_Destroyed;

        internal void DoAwake()
        {
            if (m_Awoken || m_Destroyed) return;
            m_Awoken = true;
            EngineLoop.s_Behaviours.Add(this);
            EngineLoop.Send(this, "Awake");
        }

        internal void DoEnable()
        {
            if (!m_Awoken || m_EnabledCalled || !m_Enabled || m_Destroyed || !m_GameObject.IsRunning) return;
            m_EnabledCalled = true;
            EngineLoop.Send(this, "OnEnable");
        }

        internal void DoDisable()
        {
            if (!m_EnabledCalled) return;
            m_EnabledCalled = false;
            EngineLoop.Send(this, "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine now up to its first yield, then from the loop; stops with the object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject is null || !m_GameObject.IsRunning)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            EngineLoop.s_Coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.m_Done = true; }
    }
}
