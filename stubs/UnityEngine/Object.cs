// Stand-in for the Unity engine (UnityEngine): Object base with destroyed-object null semantics, Instantiate, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Mimics the engine's Object: a destroyed object compares equal to null and converts to false,
    /// Destroy only flags the object and queues it on Scene.destroyQueue, and DestroyImmediate acts
    /// at once. Instantiate copies a GameObject hierarchy through Cloner. Cloner first builds the
    /// empty copies and maps each original object and component to its copy. It then copies the
    /// fields the serializer would keep, remapping references into the original, and finally
    /// activates the copy if it is active in the hierarchy.
    /// </summary>
    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name;
        internal bool destroyed;
        internal bool destroyQueued;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public override bool Equals(object other) { return other is Object o ? this == o : (other == null && destroyed); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return (name ?? "") + " (" + GetType().FullName + ")"; }

        public static bool operator ==(Object a, Object b)
        {
            bool aRef = (object)a == null, bRef = (object)b == null;
            if (aRef && bRef) return true;
            if (bRef) return a.destroyed;
            if (aRef) return b.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

        public static GameObject Instantiate(GameObject original)
        {
            if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            return Cloner.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            if ((object)obj == null || obj.destroyed || obj.destroyQueued) return;
            obj.destroyQueued = true;
            Scene.destroyQueue.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow(true);
            else obj.destroyed = true;
        }

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the target alive when a new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var result = new List<T>();
            foreach (var go in Scene.objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (go is T t) result.Add(t);
                foreach (var c in go.components)
                    if (c is T tc && !c.destroyed) result.Add(tc);
            }
            return result.ToArray();
        }
    }

    // Copies a GameObject hierarchy; references into the original hierarchy are remapped to the copy.
    internal static class Cloner
    {
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CreateShell(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (var p in pairs)
            {
                CopyFields(p.Key, p.Value, map, p.Key.GetType().Assembly == typeof(Object).Assembly);
                if (p.Key is Behaviour b) ((Behaviour)p.Value)._enabled = b._enabled;
            }
            if (root.activeInHierarchy) root.Activate();
            return root;
        }

        private static GameObject CreateShell(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name, false);
            go.activeSelf = src.activeSelf;
            go.tag = src.tag;
            map[src] = go;
            if (parent != null) go.transform.AttachTo(parent, -1);
            foreach (var c in src.components)
            {
                if (c.destroyed) continue;
                Component copy = c is Transform ? go.transform : go.CreateComponent(c.GetType());
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (var child in src.transform.children.ToArray())
                CreateShell(child.gameObject, go.transform, map, pairs);
            return go;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, bool engineType)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t == typeof(Transform)) { ((Transform)dst).CopyLocal((Transform)src); continue; }
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = engineType || ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerialized(f.FieldType, true));
                    if (!serialized) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        // What the serializer keeps: primitives, enums, strings, object references, engine values and events,
        // [Serializable] types, and one-level arrays / List<T> of those (not dictionaries, delegates, interfaces).
        private static bool IsSerialized(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Events.UnityEventBase).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly) return true;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerialized(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerialized(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || typeof(IEnumerable).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(object).Assembly) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : value;
            if (value is Events.UnityEventBase ev) return ev.Copy(map);
            if (value is Array arr)
            {
                var copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            var type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            return value;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }
}
