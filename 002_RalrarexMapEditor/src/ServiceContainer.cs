/*
 * Maps each service type to one instance for IServiceProvider lookups.
 */
using System;
using System.Collections.Generic;

namespace Ralrarex.MapEditor
{
    public class ServiceContainer : IServiceProvider
    {
        Dictionary<Type, Object> services = new Dictionary<Type, object>();

        public void AddService<T>(T service)
        {
            // Keyed by the compile-time T, so adding the same T twice throws.
            services.Add(typeof(T), service);
        }

        public object GetService(Type serviceType)
        {
            object temp;

            // An unregistered type leaves temp null, which is returned.
            services.TryGetValue(serviceType, out temp);

            return temp;
        }
    }
}
