// Stand-in for the Foundation.Databinding library: view models that notify property changes and
// binders (BindingBase) that receive them from the nearest view model above them in the hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Foundation.Databinding
{
    /// <summary>A view model component; its binders are the BindingBase components below it.</summary>
    public abstract class ObservableBehaviour : MonoBehaviour
    {
        /// <summary>Raised with the member name and its new value.</summary>
        public event Action<string, object> OnBindingMessage;

        /// <summary>Binds the active binders below this view model and hands them the current values.</summary>
        protected virtual void Awake()
        {
            foreach (var binder in GetComponentsInChildren<BindingBase>())
            {
                if (binder.GetComponentInParent<ObservableBehaviour>() == this)
                    binder.Bind(this);
            }
        }

        protected virtual void OnDestroy()
        {
            OnBindingMessage = null;
        }

        public virtual void NotifyProperty(string memberName, object value)
        {
            var handler = OnBindingMessage;
            if (handler != null)
                handler(memberName, value);
        }
    }

    /// <summary>A plain (non-component) view model.</summary>
    public abstract class ObservableObject
    {
        public event Action<string, object> OnBindingMessage;

        public virtual void NotifyProperty(string memberName, object value)
        {
            var handler = OnBindingMessage;
            if (handler != null)
                handler(memberName, value);
        }
    }

    /// <summary>A list whose changes are announced through CollectionChanged.</summary>
    public class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
    }

    public interface IOptionData
    {
        string OptionLabel { get; set; }
        Sprite OptionImage { get; set; }
    }

    /// <summary>
    /// A binder: each of its BindingInfo fields receives the values of one member of the nearest
    /// ObservableBehaviour at or above it (its BindingName).
    /// </summary>
    public abstract class BindingBase : MonoBehaviour
    {
        public enum BindingFilter
        {
            Properties = 1
        }

        [Serializable]
        public class BindingInfo
        {
            public string BindingName;
            public BindingFilter Filters;
            public Type[] FilterTypes;
            public Action<object> Action { get; set; }

            internal void Deliver(object value)
            {
                if (Action == null || Filters != BindingFilter.Properties)
                    return;
                if (value != null && FilterTypes != null && !FilterTypes.Any(t => t.IsInstanceOfType(value)))
                    return;
                Action(value);
            }
        }

        private ObservableBehaviour _context;

        public abstract void Init();

        protected virtual void OnEnable()
        {
            var context = GetComponentInParent<ObservableBehaviour>();
            if (context != null)
                Bind(context);
        }

        protected virtual void OnDisable()
        {
            if (_context != null)
                _context.OnBindingMessage -= OnContextMessage;
            _context = null;
        }

        internal void Bind(ObservableBehaviour context)
        {
            Init();
            if (_context != context)
            {
                OnDisable();
                _context = context;
                _context.OnBindingMessage += OnContextMessage;
            }
            foreach (var info in Bindings())
            {
                object value;
                if (TryRead(context, info.BindingName, out value))
                    info.Deliver(value);
            }
        }

        private void OnContextMessage(string memberName, object value)
        {
            foreach (var info in Bindings())
            {
                if (info.BindingName == memberName)
                    info.Deliver(value);
            }
        }

        private IEnumerable<BindingInfo> Bindings()
        {
            return GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => f.FieldType == typeof(BindingInfo))
                .Select(f => (BindingInfo)f.GetValue(this))
                .Where(info => info != null);
        }

        private static bool TryRead(object model, string memberName, out object value)
        {
            value = null;
            if (string.IsNullOrEmpty(memberName))
                return false;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            var property = model.GetType().GetProperty(memberName, flags);
            if (property != null && property.CanRead && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(model, null);
                return true;
            }
            var field = model.GetType().GetField(memberName, flags);
            if (field == null)
                return false;
            value = field.GetValue(model);
            return true;
        }
    }
}
