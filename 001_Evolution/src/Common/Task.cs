/*
 * Lets code with no MonoBehaviour run a coroutine on one hidden host object. All tasks share that
 * host, and it is kept across scene loads. Start creates the host on first use and wraps the
 * routine in Run, which clears IsRunning when the routine finishes. Kill stops the task early.
 */
using System.Collections;
using UnityEngine;

namespace Evolution.Common
{
    /// <summary>
    /// A coroutine that runs on a hidden host object, so code that is no MonoBehaviour can start one.
    /// </summary>
    public class Task
    {
        private class TaskHost : MonoBehaviour
        {
        }

        /// <summary>
        /// Unity's overloaded == treats a destroyed host as null, so Start then builds a new one.
        /// </summary>
        private static TaskHost _host;
        private readonly IEnumerator _routine;
        private Coroutine _coroutine;

        public bool IsRunning { get; private set; }

        public Task(IEnumerator routine, bool autostart)
        {
            _routine = routine;
            if (autostart)
                Start();
        }

        public static Task Create(IEnumerator routine, bool autostart)
        {
            return new Task(routine, autostart);
        }

        public void Start()
        {
            if (_host == null)
            {
                var go = new GameObject("TaskHost");
                Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<TaskHost>();
            }
            IsRunning = true;
            _coroutine = _host.StartCoroutine(Run());
        }

        public void Kill()
        {
            if (IsRunning && _host != null)
                _host.StopCoroutine(_coroutine);
            IsRunning = false;
        }

        private IEnumerator Run()
        {
            yield return _routine;
            IsRunning = false;
        }
    }
}
