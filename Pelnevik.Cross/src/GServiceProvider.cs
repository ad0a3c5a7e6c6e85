using System;
using System.Collections.Generic;

namespace Pelnevik.Cross
{
    /// <summary>
    /// Holds one service per type; the start registers each service under the type its callers ask for.
    /// </summary>
    public class GServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public void Add<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }

        public T GetService<T>() where T : class
        {
            return services.TryGetValue(typeof(T), out var service) ? (T)service : null;
        }

        public bool HasService<T>() where T : class
        {
            return services.ContainsKey(typeof(T));
        }

        public T UseService<T>() where T : class
        {
            return GetService<T>() ?? throw new InvalidOperationException("The service " + typeof(T).Name + " is not available.");
        }
    }
}
