// Stand-in for Unity's engine (coroutines and yield instructions): not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutine holds a stack of enumerators and runs it to the next yield in Step, recording what
    /// that yield waits for. IsReady then lets a routine resume at most once per frame, except when
    /// it waits for the end of the frame.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    /// <summary>A scene load or other background work; isDone is set by the engine stand-in.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, there is no progress, priority or allowSceneActivation
        /// here; only isDone and completed.
        /// </summary>
        public bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Nested, Until }
        internal readonly MonoBehaviour m_Owner;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal Wait m_Wait;
        float m_Until;
        Func<bool> m_Ready;
        internal int m_LastStepFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner; m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop() { m_Done = true; m_Stack.Clear(); m_Owner.m_Coroutines.Remove(this); }

        internal bool IsReady(bool endOfFrame)
        {
            if (m_Done || m_LastStepFrame == Time.frameCount && m_Wait != Wait.EndOfFrame) return false;
            switch (m_Wait)
            {
                case Wait.EndOfFrame: return endOfFrame;
                case Wait.Seconds: return !endOfFrame && Time.time >= m_Until;
                case Wait.Until: return !endOfFrame && m_Ready();
                default: return !endOfFrame;
            }
        }

        /// <summary>Runs the routine up to its next yield and notes what it waits for.</summary>
        internal void Step()
        {
            m_LastStepFrame = Time.frameCount;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more = top.MoveNext();
                if (m_Done) return; // the routine stopped itself (e.g. by deactivating its object)
                if (!more)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case null: m_Wait = Wait.NextFrame; return;
                    case WaitForSeconds w: m_Wait = Wait.Seconds; m_Until = Time.time + w.m_Seconds; return;
                    case WaitForEndOfFrame _: m_Wait = Wait.EndOfFrame; return;
                    case Coroutine c: m_Wait = Wait.Until; m_Ready = () => c.m_Done; return;
                    case AsyncOperation op: m_Wait = Wait.Until; m_Ready = () => op.isDone; return;
                    case CustomYieldInstruction cy: m_Wait = Wait.Until; m_Ready = () => !cy.keepWaiting; return;
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                    default: m_Wait = Wait.NextFrame; return;
                }
            }
        }
    }
}
