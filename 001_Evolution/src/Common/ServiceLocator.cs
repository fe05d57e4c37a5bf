using System;
using System.Collections.Generic;

namespace Evolution.Common
{
    /// <summary>
    /// A registry of services keyed by type and an optional name.
    /// </summary>
    public class ServiceLocator<T> : Singleton<T> where T : ServiceLocator<T>, new()
    {
        private readonly Dictionary<string, object> _services = new Dictionary<string, object>();

        private static string Key(Type type, string name)
        {
            return type.FullName + "#" + name;
        }

        public S AddService<S>(S service, string name = null)
        {
            _services[Key(typeof(S), name)] = service;
            return service;
        }

        /// <summary>
        /// Returns the service registered for S under the name, or null when there is none.
        /// </summary>
        public S GetService<S>(string name = null)
        {
            object service;
            return _services.TryGetValue(Key(typeof(S), name), out service) ? (S) service : default(S);
        }

        public bool HasService<S>(string name = null)
        {
            return _services.ContainsKey(Key(typeof(S), name));
        }
    }
}
