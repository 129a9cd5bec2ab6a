// Small working replacement for the Funq container: Register, Resolve and Dispose, written from
// BootStrapper's and ViewModelLocator's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Funq
{
    /// <summary>
    /// Each registration makes one instance, at its first Resolve, and hands that out from then on.
    /// </summary>
    public class Container : IDisposable
    {
        private readonly Dictionary<Type, Func<Container, object>> _factories = new Dictionary<Type, Func<Container, object>>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void Register<TService>(Func<Container, TService> factory)
        {
            _factories[typeof(TService)] = c => factory(c);
        }

        public TService Resolve<TService>()
        {
            object instance;
            if (!_instances.TryGetValue(typeof(TService), out instance))
            {
                Func<Container, object> factory;
                if (!_factories.TryGetValue(typeof(TService), out factory))
                    throw new InvalidOperationException("No registration for " + typeof(TService).FullName);
                instance = factory(this);
                _instances[typeof(TService)] = instance;
            }
            return (TService)instance;
        }

        /// <summary>
        /// Disposes what it made, each instance once.
        /// </summary>
        public void Dispose()
        {
            foreach (var disposable in _instances.Values.OfType<IDisposable>().Distinct())
                disposable.Dispose();
            _instances.Clear();
        }
    }
}
