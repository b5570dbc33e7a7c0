// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// The application zone: the services the program registers at its start.
    /// </summary>
    public class ZoneApplication : ZoneBase
    {
        private ZoneApplication() : base(null)
        {
        }

        public static ZoneApplication Current { get; } = new ZoneApplication();

        public Mediator Mediator { get; } = new Mediator();
    }

    /// <summary>
    /// Services by the type they are registered as.
    /// </summary>
    public class ServiceRegistry
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        /// <summary>
        /// registers the service as T; null removes it
        /// </summary>
        public void Register<T>(T service) where T : class
        {
            lock (_services)
            {
                if (service == null)
                    _services.Remove(typeof(T));
                else
                    _services[typeof(T)] = service;
            }
        }

        /// <summary>
        /// the service registered as T; throws when there is none
        /// </summary>
        public T Locate<T>() where T : class
        {
            return TryLocate<T>() ?? throw new InvalidOperationException("No service registered as " + typeof(T).Name);
        }

        /// <summary>
        /// the service registered as T, else null
        /// </summary>
        public T TryLocate<T>() where T : class
        {
            lock (_services)
                return _services.TryGetValue(typeof(T), out object service) ? (T)service : null;
        }
    }
}
