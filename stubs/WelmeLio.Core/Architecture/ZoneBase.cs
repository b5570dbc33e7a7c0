// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    /// <summary>
    /// A zone of the application (a window, a panel): its own services, and those of the zones above it.
    /// </summary>
    public class ZoneBase
    {
        private readonly ZoneBase _parent;

        public ZoneBase(ZoneBase parent)
        {
            _parent = parent;
        }

        public ServiceRegistry Services { get; } = new ServiceRegistry();

        /// <summary>
        /// the service registered as T in this zone or the nearest zone above it, else null
        /// </summary>
        public T Locate<T>() where T : class
        {
            return Services.TryLocate<T>() ?? _parent?.Locate<T>();
        }
    }

    /// <summary>
    /// Hands a message to the handler registered for its type.
    /// </summary>
    public class Mediator
    {
        private readonly Dictionary<Type, Func<object, object, bool>> _handlers = new Dictionary<Type, Func<object, object, bool>>();

        /// <summary>
        /// the handler of messages of type T: given the sender and the message, true when it handled it
        /// </summary>
        public void Register<T>(Func<object, T, bool> handler)
        {
            lock (_handlers)
                _handlers[typeof(T)] = (sender, message) => handler(sender, (T)message);
        }

        /// <summary>
        /// true when a handler took the message
        /// </summary>
        public bool SendOne(object sender, object message)
        {
            Func<object, object, bool> handler;
            lock (_handlers)
            {
                if (message == null || !_handlers.TryGetValue(message.GetType(), out handler))
                    return false;
            }
            return handler(sender, message);
        }
    }
}
