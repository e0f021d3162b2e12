using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;

namespace Ralrarex.MapEditor
{
	/// <program file="_Services.cs">
	/// <description>
	/// <para>This program implements an IServiceProvider. It uses a dictionary to store the services; dictionaries have a lookup performance of O(1).</para>
	/// </description>
	/// </program>
	
    public class ServiceContainer : IServiceProvider
    {
        ///<summary>
        ///<para>This method adds a service to the ServiceTable dictionary.</para>
        ///</summary>
        public void AddService<T>(T service)
        {
            // The key is the compile-time type T, not the runtime type of the service, so a
            // service is found only by the exact type it was registered under. Dictionary.Add
            // throws if that type is already registered.
            services.Add(typeof(T), service);
        }

        ///<summary>
        ///<para>This method returns the service registered for the given type, or null.</para>
        ///</summary>
        public object GetService(Type serviceType)
        {
            object ret;
            // TryGetValue leaves ret null when the type is absent, so an unregistered service
            // yields null instead of an exception.
            services.TryGetValue(serviceType, out ret);
            return ret;
        }

        ///<value>This dictionary stores all the services.</value>
        private Dictionary<Type, object> services = new Dictionary<Type, object>();
    }
}
