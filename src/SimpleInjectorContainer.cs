/*
 * Resolves services from a Simple Injector container behind IIocContainer. Simple Injector throws
 * an ActivationException when a type cannot be resolved, and the first resolve locks the container
 * against further registrations.
 */
using System;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class SimpleInjectorContainer : IIocContainer
    {
        private readonly Container _container;

        public SimpleInjectorContainer(Container container)
        {
            _container = container;
        }

        public T Get<T>() where T : class
        {
            return this._container.GetInstance<T>();
        }

        public object Get(Type type)
        {
            return this._container.GetInstance(type);
        }
    }
}
