// The stand-in's own driver of Unity's player loop: simulated frames, messages, coroutines, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();
        static float s_FixedAccumulator;
        static bool s_InFrame, s_QuitPending;

        /// <summary>Runs whole frames of dt seconds until the given simulated time has passed or the game quit.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-3);
            for (int i = 0; i < frames && !Application.quitRequested; i++) Frame(dt);
        }

        /// <summary>One frame: scene loads, Start, FixedUpdate + physics steps, Update, coroutines, LateUpdate, tweens, end of frame, destroys.</summary>
        public static void Frame(float dt)
        {
            s_InFrame = true;
            try { RunFrame(dt); }
            finally { s_InFrame = false; }
            if (s_QuitPending) Shutdown();
        }

        static void RunFrame(float dt)
        {
            Time.frameCount++;
            SceneManager.ProcessLoads();
            Time.s_UnscaledDeltaTime = dt;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += dt;
            // Real time is simulated too: it grows by each frame's dt, while Unity's
            // realtimeSinceStartup follows the wall clock.
            Time.s_Realtime += dt;

            RunStarts();
            s_FixedAccumulator += Time.s_DeltaTime;
            float fdt = Time.fixedDeltaTime;
            // Fixed steps run until the accumulated time is used up, with no cap like Unity's
            // Time.maximumDeltaTime on how many steps one slow frame may catch up.
            while (s_FixedAccumulator >= fdt - 1e-6f)
            {
                s_FixedAccumulator -= fdt;
                Time.s_InFixedStep = true;
                try
                {
                    Broadcast("FixedUpdate");
                    Physics.Simulate(fdt);
                    ResumeCoroutines(Coroutine.Wait.FixedUpdate);
                }
                finally { Time.s_InFixedStep = false; }
            }
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines(null);
            Broadcast("LateUpdate");
            // Tweens advance once per frame after LateUpdate. DOTween's default update instead
            // runs in its own component's Update, among the other Updates.
            DG.Tweening.DOTween.Tick(Time.s_DeltaTime, dt);
            Input.EndFrame();
            ProcessDestroys();
            SceneManager.AdvanceLoads();
        }

        /// <summary>Application.Quit: every live object gets OnDisable/OnDestroy (at the end of the frame when called
        /// inside one), then PlayerPrefs are saved.</summary>
        internal static void Quit()
        {
            if (s_InFrame) s_QuitPending = true;
            else Shutdown();
        }

        static void Shutdown()
        {
            s_QuitPending = false;
            // No OnApplicationQuit message is sent before these destroys, while Unity sends it to
            // game objects before OnDisable and OnDestroy.
            foreach (var go in s_Objects.ToArray())
                if (go.m_Transform.m_Parent is null) DestroyNow(go);
            ProcessDestroys();
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every scene, object, time, cache and input/tween state (for a fresh start in tests).</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects) MarkDestroyed(go);
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_FixedAccumulator = 0;
            s_QuitPending = false;
            Time.Reset();
            SceneManager.Reset();
            Resources.ClearCache();
            PlayerPrefs.ResetCache();
            Application.quitRequested = false;
            Input.ResetState();
            DG.Tweening.DOTween.KillAll();
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components) c.m_Destroyed = true;
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var b in s_Behaviours.ToArray())
                {
                    if (b.m_Started || !b.m_EnabledCalled || b.m_Destroyed) continue;
                    b.m_Started = true;
                    any = true;
                    var r = Send(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour mb && b.m_EnabledCalled) mb.StartCoroutine(e);
                }
                if (!any) return;
            }
        }

        static void Broadcast(string message)
        {
            foreach (var b in s_Behaviours.ToArray())
                if (b.m_EnabledCalled && b.m_Started && !b.m_Destroyed) Send(b, message);
        }

        static void ResumeCoroutines(Coroutine.Wait? kind)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (kind == null ? co.ReadyAfterUpdate() : co.m_Wait == kind) co.Step();
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in s_Coroutines) if (co.m_Owner == (object)mb) co.m_Done = true;
        }

        /// <summary>Finds a message method, private too, most-derived first (up to the stand-in base classes).</summary>
        internal static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            var key = (type, name, argType);
            if (s_Methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 || ps.Length == 1 && argType != null && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        if (found == null || ps.Length > found.GetParameters().Length) found = m;
                    }
                }
                if (found != null) break;
            }
            return s_Methods[key] = found;
        }

        internal static object Send(Component c, string message)
        {
            var m = FindMethod(c.GetType(), message, null);
            return m == null ? null : Call(c, m, null);
        }

        /// <summary>Calls a script method; an exception is printed like Unity's console and the loop goes on.</summary>
        internal static object Call(object target, MethodInfo m, object arg)
        {
            try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { PrintException(e.InnerException ?? e); }
            return null;
        }

        internal static void PrintException(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var lines = e.ToString().Split('\n');
            Console.WriteLine("Exception: " + string.Join("\n", Array.FindAll(lines, l => !l.TrimStart().StartsWith("at System.Reflection."))));
        }

        /// <summary>After a change of active state, parent or scene: Awake/OnEnable on what came alive, OnDisable on what stopped.</summary>
        internal static void HierarchyChanged(GameObject go, bool wasRunning)
        {
            bool now = go.IsRunning;
            if (now && !wasRunning) Activate(go);
            else if (!now && wasRunning) Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (!go.IsRunning) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.IsRunning) return;
                if (c is Behaviour b && !b.m_Destroyed) { b.DoAwake(); b.DoEnable(); }
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Activate(child.m_GameObject);
        }

        static void Deactivate(GameObject go)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour b)) continue;
                b.DoDisable();
                if (b is MonoBehaviour mb) StopCoroutines(mb);
            }
            foreach (var child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; s_PendingDestroy.Count > 0 && guard < 100; guard++)
            {
                var batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
        }

        /// <summary>Destroys at once: OnDisable, then OnDestroy on what was awake; the object turns fake-null.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                if (go.IsRunning) Deactivate(go);
                DestroyTree(go);
                go.m_Transform.m_Parent?.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is Behaviour b) DestroyBehaviour(b);
                c.m_Destroyed = true;
                c.m_GameObject?.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Behaviour b) DestroyBehaviour(b);
                c.m_Destroyed = true;
            }
            foreach (var child in go.m_Transform.m_Children.ToArray()) DestroyTree(child.m_GameObject);
            if (go.m_Scene != null) s_Objects.Remove(go);
        }

        static void DestroyBehaviour(Behaviour b)
        {
            if (b.m_Destroyed) return;
            b.DoDisable();
            if (b is MonoBehaviour mb) StopCoroutines(mb);
            if (b.m_Awoken) Send(b, "OnDestroy");
            b.m_Destroyed = true;
            s_Behaviours.Remove(b);
        }

        /// <summary>Objects of the type on active objects of loaded scenes (components, or the game objects themselves).</summary>
        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive = false)
        {
            foreach (var go in s_Objects.ToArray())
            {
                if (!go.IsLive || !includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) { yield return go; continue; }
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
            }
        }
    }
}
