// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitFor*, WaitWhile, CustomYieldInstruction, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, FixedUpdate, Target }

        internal readonly MonoBehaviour m_Owner;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Wait m_Wait;
        int m_Frame;
        float m_Until;
        object m_Target;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Whether a routine waiting after Update (null, seconds, another routine, an operation) may go on.</summary>
        internal bool ReadyAfterUpdate()
        {
            if (m_Done || Time.frameCount <= m_Frame) return false;
            switch (m_Wait)
            {
                case Wait.NextFrame: return true;
                case Wait.Seconds: return Time.time >= m_Until - 1e-5f;
                case Wait.Target: return m_Target is Coroutine c ? c.m_Done : ((AsyncOperation)m_Target).isDone;
                default: return false;
            }
        }

        /// <summary>Advances the routine to its next yield.</summary>
        internal void Step()
        {
            while (!m_Done)
            {
                if (m_Owner.m_Destroyed || !m_Owner.m_GameObject.IsRunning) { m_Done = true; return; }
                var top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.PrintException(e); m_Done = true; return; }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) m_Done = true;
                    continue;
                }
                m_Frame = Time.frameCount;
                object y = top.Current;
                switch (y)
                {
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                    case WaitForFixedUpdate _: m_Wait = Wait.FixedUpdate; return;
                    case Coroutine c: m_Wait = Wait.Target; m_Target = c; return;
                    case AsyncOperation a: m_Wait = Wait.Target; m_Target = a; return;
                    case IEnumerator e: m_Stack.Push(e); continue;
                    default: m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>A yield that is checked once a frame after Update until keepWaiting is false.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime { get; set; }
        float m_Until = -1;

        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (m_Until < 0) m_Until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < m_Until - 1e-5f) return true;
                m_Until = -1;
                return false;
            }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>An operation that finishes over a few frames (scene loads).</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal float m_Progress;
        internal bool m_IsDone;
        internal bool m_Ready;

        /// <summary>
        /// This stub has only progress and isDone. Unity's AsyncOperation also has
        /// allowSceneActivation, priority and a completed event.
        /// </summary>
        public virtual float progress => m_Progress;
        public virtual bool isDone => m_IsDone;

        internal void Complete()
        {
            m_Progress = 1f;
            m_IsDone = true;
        }
    }
}
