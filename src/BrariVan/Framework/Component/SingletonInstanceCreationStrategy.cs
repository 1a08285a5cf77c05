/*
 * Creates one instance per class name on first request and returns that same object on later calls
 * from any thread.
 */
using System;
using System.Collections.Concurrent;

namespace BrariVan.Framework.Component
{
    public sealed class SingletonInstanceCreationStrategy : IInstanceCreationStrategy
    {
        private readonly ConcurrentDictionary<string, object> _instances = new ConcurrentDictionary<string, object>();

        public object GetInstance(string className)
        {
            // Under contention GetOrAdd may run the factory more than once, but only one result is
            // stored and returned; a name Type.GetType cannot resolve makes Activator throw.
            return _instances.GetOrAdd(className, name => Activator.CreateInstance(Type.GetType(name)));
        }
    }
}
