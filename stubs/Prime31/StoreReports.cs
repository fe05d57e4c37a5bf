// Stand-in for the Prime31 billing plugins' native bridge: a store answers its manager component on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    // Answers queued by a binding are raised in the next Update of the live manager; with no manager they are dropped.
    public abstract class StoreReports<T> : MonoBehaviour where T : StoreReports<T>
    {
        private static T _instance;
        private static readonly Queue<Action> _pending = new Queue<Action>();

        internal static void Report(Action answer)
        {
            if (_instance != null)
                _pending.Enqueue(answer);
        }

        private void Awake()
        {
            _instance = (T)this;
        }

        private void Update()
        {
            for (int count = _pending.Count; count > 0 && _instance == this; count--)
                _pending.Dequeue()();
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
                _pending.Clear();
            }
        }
    }
}
