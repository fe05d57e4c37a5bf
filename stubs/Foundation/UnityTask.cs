// Stand-in for the Foundation.Tasks library (UnityTask): coroutine tasks on the engine stand-in's
// frames and worker-thread tasks whose completion is observed on the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace Foundation.Tasks
{
    /// <summary>
    /// A unit of work whose continuations run on the main loop once it has finished (failed or not).
    /// </summary>
    public class UnityTask
    {
        private class TaskHost : MonoBehaviour
        {
        }

        private static TaskHost _host;
        private readonly IEnumerator _routine;
        private readonly List<Action<UnityTask>> _continuations = new List<Action<UnityTask>>();
        private bool _started;
        private bool _completed;

        public UnityTask(IEnumerator routine)
        {
            _routine = routine;
        }

        public static UnityTask RunCoroutine(IEnumerator routine)
        {
            return new UnityTask(routine).Start();
        }

        /// <summary>Runs the action on a thread pool thread; completion is seen on the next frames.</summary>
        public static UnityTask Run(Action action)
        {
            return RunCoroutine(WaitFor(System.Threading.Tasks.Task.Run(action)));
        }

        public UnityTask Start()
        {
            if (_started)
                return this;
            _started = true;
            if (_host == null)
            {
                var go = new GameObject("UnityTaskHost");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _host = go.AddComponent<TaskHost>();
            }
            _host.StartCoroutine(Execute());
            return this;
        }

        /// <summary>Runs the continuation when this task has finished, at once if it already has.</summary>
        public UnityTask ContinueWith(Action<UnityTask> continuation)
        {
            if (_completed)
                continuation(this);
            else
                _continuations.Add(continuation);
            return this;
        }

        private static IEnumerator WaitFor(System.Threading.Tasks.Task work)
        {
            while (!work.IsCompleted)
                yield return null;
            if (work.IsFaulted)
                ExceptionDispatchInfo.Capture(work.Exception.InnerException).Throw();
        }

        // Continuations run whether the work succeeded or failed; a failure is then rethrown so the
        // engine reports it as it does for any coroutine.
        private IEnumerator Execute()
        {
            Exception error = null;
            while (true)
            {
                object current;
                try
                {
                    if (!_routine.MoveNext())
                        break;
                    current = _routine.Current;
                }
                catch (Exception e)
                {
                    error = e;
                    break;
                }
                yield return current;
            }
            _completed = true;
            var continuations = _continuations.ToArray();
            _continuations.Clear();
            foreach (var continuation in continuations)
                continuation(this);
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }
    }
}
