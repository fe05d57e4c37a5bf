// Stand-in for the Unity engine (UnityEngine): EngineHost is the stand-in's own entry point (not a Unity API).
// It plays the role of Unity's player loop: the host (app or test) calls RunFrame to advance one frame:
// pending Start, Update, coroutines (null / WaitForSeconds / custom yields), LateUpdate, WaitForEndOfFrame, destroys.
// Nothing runs on wall-clock timers of its own. Reset() destroys every object and resets time, input, PlayerPrefs cache.
// The thread that runs the frames gets a main-thread SynchronizationContext, as in Unity: work posted to it
// (e.g. from a worker thread) runs in the next frame, after Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Exceptions thrown by scripts inside the loop (Unity logs and goes on); cleared by Reset.
        public static readonly List<Exception> Exceptions = new List<Exception>();

        private sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<Tuple<SendOrPostCallback, object>> Posted = new ConcurrentQueue<Tuple<SendOrPostCallback, object>>();

            public override void Post(SendOrPostCallback d, object state) { Posted.Enqueue(Tuple.Create(d, state)); }

            internal void Pump()
            {
                Tuple<SendOrPostCallback, object> item;
                while (Posted.TryDequeue(out item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Report(e); }
                }
            }
        }

        private static readonly MainThreadContext MainContext = new MainThreadContext();

        private static void EnterMainThread()
        {
            if (SynchronizationContext.Current != MainContext) SynchronizationContext.SetSynchronizationContext(MainContext);
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        public static void RunFrames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) RunFrame(deltaTime);
        }

        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            EnterMainThread();
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunStarts();
            foreach (var mb in Scene.behaviours.ToArray())
                if (mb.started && mb.enabledState && !mb.destroyed) mb.CallMessage("Update");
            MainContext.Pump();
            Coroutine.Poll(false);
            foreach (var mb in Scene.behaviours.ToArray())
                if (mb.started && mb.enabledState && !mb.destroyed) mb.CallMessage("LateUpdate");
            Coroutine.Poll(true);
            ProcessDestroys();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            List<MonoBehaviour> pending;
            while ((pending = Scene.behaviours.Where(mb => !mb.started && mb.enabledState && !mb.destroyed).ToList()).Count > 0)
                foreach (var mb in pending)
                    if (!mb.started && mb.enabledState && !mb.destroyed) mb.RunStart();
        }

        private static void ProcessDestroys()
        {
            while (Scene.destroyQueue.Count > 0)
            {
                var queue = Scene.destroyQueue.ToArray();
                Scene.destroyQueue.Clear();
                foreach (var obj in queue) Object.DestroyImmediate(obj);
            }
        }

        // Presses a key for the next frame: Input.GetKeyDown answers true during that frame.
        public static void PressKey(KeyCode key) { Input.Press(key); }

        public static void Reset()
        {
            foreach (var go in Scene.objects.ToArray())
                if (go.transform.parent == null) go.DestroyNow();
            foreach (var go in Scene.objects.ToArray()) go.DestroyNow();
            Scene.objects.Clear();
            Scene.behaviours.Clear();
            Scene.destroyQueue.Clear();
            Coroutine.running.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.ResetCache();
            Resources.ResetCache();
            Application.Reset();
            EventSystems.EventSystem.current = null;
            Exceptions.Clear();
            MainContext.Posted.Clear();
            EnterMainThread();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode { Escape = 27 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }

        internal static void Press(KeyCode key) { _pressed.Add(key); }

        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame() { _down.Clear(); }

        internal static void Reset()
        {
            _pressed.Clear();
            _down.Clear();
        }
    }
}
