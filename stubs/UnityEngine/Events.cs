// Stand-in for Unity's UnityEngine.Events (UnityAction delegates and UnityEvent with runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>Runtime listeners, and the listeners saved with a prefab (a method, by name, of the components on the
    /// target's object), which a clone keeps pointed at its own copies; a clone has no runtime listeners.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable] internal class PersistentCall { public Object m_Target; public string m_MethodName; }

        [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();
        internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void Add(Delegate call) { if (call != null) m_Calls.Add(call); }
        protected void Remove(Delegate call) => m_Calls.RemoveAll(d => d.Equals(call));
        /// <summary>As Unity, a listener whose target object was destroyed is not called.</summary>
        protected Delegate[] Calls() => m_Calls.FindAll(d => !(d.Target is Object o) || o != null).ToArray();

        protected void InvokePersistent(object arg)
        {
            foreach (var p in m_PersistentCalls)
                if (p.m_Target) (p.m_Target is Component c ? c.gameObject : (GameObject)p.m_Target).SendMessage(p.m_MethodName, arg);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction c in Calls()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> c in Calls()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in Calls()) c(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> c in Calls()) c(arg0, arg1, arg2); }
    }
}
