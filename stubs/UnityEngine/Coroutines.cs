// Stand-in for the Unity engine (UnityEngine): coroutines and yield instructions, stepped by EngineHost.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        private Coroutine _child;
        private readonly List<Coroutine> _waiters = new List<Coroutine>();
        private object _waitingOn;
        private float _resumeAt;
        private int _lastStepFrame = -1;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            running.Add(co);
            co.Step();
            return co;
        }

        internal void Stop()
        {
            if (done) return;
            done = true;
            running.Remove(this);
            if (_child != null) _child.Stop();
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (var co in running.ToArray()) if (match(co)) co.Stop();
        }

        private void Step()
        {
            if (done) return;
            _lastStepFrame = Time.frameCount;
            _waitingOn = null;
            _child = null;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e)
            {
                EngineHost.Report(e);
                more = false;
            }
            if (done) return;
            if (!more)
            {
                Finish();
                return;
            }
            object current = routine.Current;
            if (current is WaitForSeconds w) _resumeAt = Time.time + w.seconds;
            else if (current is Coroutine c) { if (c.done) { _waitingOn = null; return; } c._waiters.Add(this); }
            else if (current is IEnumerator e && !(current is CustomYieldInstruction))
            {
                _child = Start(owner, e);
                if (_child.done) { _waitingOn = null; _child = null; return; }
                _child._waiters.Add(this);
                current = _child;
            }
            _waitingOn = current;
        }

        private void Finish()
        {
            done = true;
            running.Remove(this);
            foreach (var waiter in _waiters.ToArray())
                if (!waiter.done && ReferenceEquals(waiter._waitingOn, this)) waiter.Step();
        }

        // Resumes coroutines whose wait ended; endOfFrame selects the WaitForEndOfFrame pass.
        internal static void Poll(bool endOfFrame)
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                object w = co._waitingOn;
                if (w is Coroutine) continue;
                if (endOfFrame != (w is WaitForEndOfFrame)) continue;
                if (!endOfFrame && co._lastStepFrame == Time.frameCount) continue;
                if (w is WaitForSeconds && Time.time < co._resumeAt) continue;
                if (w is CustomYieldInstruction cy && cy.keepWaiting) continue;
                co.Step();
            }
        }
    }
}
