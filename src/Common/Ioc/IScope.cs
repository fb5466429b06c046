/*
 * A scope decides whether an instance is built anew or taken from what it keeps. TransientScope
 * builds on every call; SingletonScope builds once per key and keeps the instance.
 */
using System;
using System.Collections.Concurrent;

namespace Lantenix.Common.Ioc
{
    public interface IScope
    {
        object GetOrAdd(object key, Func<object> create);

        T GetOrAdd<T>(Func<T> create);
    }

    public class TransientScope : IScope
    {
        public object GetOrAdd(object key, Func<object> create)
        {
            return create();
        }

        public T GetOrAdd<T>(Func<T> create)
        {
            return create();
        }
    }

    public class SingletonScope : IScope
    {
        private readonly ConcurrentDictionary<object, object> _instances = new ConcurrentDictionary<object, object>();

        public object GetOrAdd(object key, Func<object> create)
        {
            return _instances.GetOrAdd(key, _ => create());
        }

        public T GetOrAdd<T>(Func<T> create)
        {
            return (T)GetOrAdd(typeof(T), () => create());
        }
    }
}
