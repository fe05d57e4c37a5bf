// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    // The loaded "scene": every live GameObject and MonoBehaviour, plus the end-of-frame destroy queue.
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private readonly Transform _transform;
        private bool _activeSelf;

        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var type in components) AddComponent(type); }

        internal GameObject(string name, bool active)
        {
            this.name = name;
            _activeSelf = active;
            // Every GameObject gets a RectTransform here, unlike Unity, where a plain new
            // GameObject has a Transform; GetComponent<RectTransform>() therefore never gives null
            // here, and AddComponent of any Transform type returns this same component.
            _transform = new RectTransform();
            _transform.Attach(this);
            components.Add(_transform);
            Scene.objects.Add(this);
        }

        public Transform transform { get { return _transform; } }
        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws when the tag is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return _activeSelf; }
            internal set { _activeSelf = value; }
        }

        public bool activeInHierarchy
        {
            get { return _activeSelf && !destroyed && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Activate();
            else if (was && !now) Deactivate();
        }

        internal void Activate()
        {
            foreach (var c in components.ToArray())
                if (c is Behaviour b && !b.destroyed && activeInHierarchy) b.OnActivated();
            foreach (var child in _transform.children.ToArray())
                if (child.gameObject.activeSelf && activeInHierarchy) child.gameObject.Activate();
        }

        internal void Deactivate()
        {
            foreach (var c in components.ToArray())
            {
                if (c is Behaviour b && !b.destroyed) b.OnDeactivated();
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var child in _transform.children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.Deactivate();
        }

        // OnDisable for the whole hierarchy, then OnDestroy, then everything is marked destroyed.
        internal void DestroyNow()
        {
            if (destroyed) return;
            var all = new List<GameObject>();
            CollectHierarchy(all);
            foreach (var go in all)
                foreach (var c in go.components.ToArray()) c.BeginDestroy();
            foreach (var go in all)
                foreach (var c in go.components.ToArray()) c.NotifyDestroy();
            _transform.Detach();
            foreach (var go in all)
            {
                foreach (var c in go.components.ToArray()) c.MarkDestroyed(false);
                go.destroyed = true;
                Scene.objects.Remove(go);
            }
        }

        private void CollectHierarchy(List<GameObject> all)
        {
            all.Add(this);
            foreach (var child in _transform.children.ToArray()) child.gameObject.CollectHierarchy(all);
        }

        internal Component CreateComponent(Type type)
        {
            var c = (Component)New(type);
            c.Attach(this);
            components.Add(c);
            if (c is MonoBehaviour mb) Scene.behaviours.Add(mb);
            return c;
        }

        // Without a parameterless constructor the object is created uninitialized (as the engine does);
        // only the nearest base with one runs.
        internal static object New(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(type, true);
            var obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var t = type.BaseType;
            while (t.GetConstructor(flags, null, Type.EmptyTypes, null) == null) t = t.BaseType;
            t.GetConstructor(flags, null, Type.EmptyTypes, null).Invoke(obj, null);
            return obj;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return _transform;
            // Only the first required type (m_Type0) is added here; Unity also adds the types
            // named in m_Type1 and m_Type2.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && !req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = CreateComponent(type);
            if (c is Behaviour b && activeInHierarchy) b.OnActivated();
            return c;
        }

        internal Component GetComponent(Type type)
        {
            foreach (var c in components)
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            result.AddRange(GetComponents<T>());
            foreach (var child in _transform.children) child.gameObject.CollectInChildren(result, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = _transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        private bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                received |= mb.SendMessageInternal(methodName, parameter);
            }
            foreach (var child in _transform.children.ToArray()) received |= child.gameObject.Broadcast(methodName, parameter);
            return received;
        }

        public static GameObject Find(string name)
        {
            return Scene.objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, like any tag no active object
        /// carries, unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Scene.objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.tag == tag);
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;
        internal void Attach(GameObject go) { _gameObject = go; }

        public GameObject gameObject { get { CheckAlive(); return _gameObject; } }
        public Transform transform { get { CheckAlive(); return _gameObject == null ? null : _gameObject.transform; } }

        private void CheckAlive()
        {
            if (destroyed) throw new MissingReferenceException("The object of type '" + GetType().Name + "' has been destroyed but you are still trying to access it.");
        }

        public override string name
        {
            get { return _gameObject == null ? base.name : _gameObject.name; }
            set { if (_gameObject == null) base.name = value; else _gameObject.name = value; }
        }

        public string tag
        {
            get { return _gameObject.tag; }
            set { _gameObject.tag = value; }
        }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            _gameObject.BroadcastMessage(methodName, parameter, options);
        }

        internal void DestroyNow(bool detach)
        {
            if (destroyed) return;
            if (this is Transform) { _gameObject.DestroyNow(); return; }
            BeginDestroy();
            NotifyDestroy();
            MarkDestroyed(detach);
        }

        internal virtual void BeginDestroy() { }
        internal virtual void NotifyDestroy() { }

        internal virtual void MarkDestroyed(bool detach)
        {
            destroyed = true;
            if (detach) _gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        internal bool awoken;
        internal bool enabledState;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (destroyed || !gameObject.activeInHierarchy) return;
                if (value) OnActivated(); else OnDeactivated();
            }
        }

        public bool isActiveAndEnabled { get { return enabledState; } }

        internal void OnActivated()
        {
            if (!awoken)
            {
                awoken = true;
                OnAwake();
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            if (_enabled && !enabledState)
            {
                enabledState = true;
                OnEnabled();
            }
        }

        internal void OnDeactivated()
        {
            if (!enabledState) return;
            enabledState = false;
            OnDisabled();
        }

        internal virtual void OnAwake() { }
        internal virtual void OnEnabled() { }
        internal virtual void OnDisabled() { }
        internal virtual void OnDestroyed() { }

        private bool _destroyNotified;

        internal override void BeginDestroy()
        {
            if (!destroyed) OnDeactivated();
        }

        internal override void NotifyDestroy()
        {
            if (destroyed || _destroyNotified) return;
            _destroyNotified = true;
            if (awoken) OnDestroyed();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        internal bool started;

        internal static MethodInfo FindMessage(Type type, string name)
        {
            var key = (type, name);
            lock (_messages)
            {
                if (_messages.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition).FirstOrDefault();
                _messages[key] = found;
                return found;
            }
        }

        internal object CallMessage(string name)
        {
            var m = FindMessage(GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(this, null); }
            catch (TargetInvocationException e) { EngineHost.Report(e.InnerException ?? e); }
            return null;
        }

        internal bool SendMessageInternal(string methodName, object parameter)
        {
            MethodInfo target = null;
            for (var t = GetType(); t != null && t != typeof(MonoBehaviour) && target == null; t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == methodName).ToArray();
                target = candidates.FirstOrDefault(m => m.GetParameters().Length == 1 && (parameter == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(parameter)))
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
            }
            if (target == null) return false;
            try { target.Invoke(this, target.GetParameters().Length == 1 ? new[] { parameter } : null); }
            catch (TargetInvocationException e) { EngineHost.Report(e.InnerException ?? e); }
            return true;
        }

        internal override void OnAwake() { CallMessage("Awake"); }
        internal override void OnEnabled() { CallMessage("OnEnable"); }

        internal override void OnDisabled() { CallMessage("OnDisable"); }

        internal override void OnDestroyed() { CallMessage("OnDestroy"); }

        internal override void MarkDestroyed(bool detach)
        {
            base.MarkDestroyed(detach);
            StopAllCoroutines();
            Scene.behaviours.Remove(this);
        }

        internal void RunStart()
        {
            started = true;
            if (CallMessage("Start") is IEnumerator routine) StartCoroutine(routine);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = null;
            for (var t = GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == (value == null ? 0 : 1) && typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }));
        }

        public void StopCoroutine(IEnumerator routine) { Coroutine.StopWhere(c => c.owner == this && c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopAllCoroutines() { Coroutine.StopWhere(c => c.owner == this); }
    }
}
