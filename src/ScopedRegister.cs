/*
 * Entry point for scoped registrations. Each token it hands out shares the same container, kernel
 * and scope, and Verify ends the registration phase by returning the container meant for
 * resolution.
 */
using System;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ScopedRegister : IScopedRegister
    {
        private readonly IIocContainer _container;
        private readonly Container _kernel;
        private readonly IScope _scope;
        private readonly IIocContainer _resultingContainer;

        public ScopedRegister(IIocContainer container, Container kernel, IScope scope, IIocContainer resultingContainer)
        {
            _container = container;
            _kernel = kernel;
            _scope = scope;
            _resultingContainer = resultingContainer;
        }

        public IRegistrationToken<T> Register<T>() where T : class
        {
            return new ScopedRegistrationToken<T>(_container, _kernel, _scope);
        }

        public ITypelessRegistrationToken Register()
        {
            return new ScopedTypelessRegistrationToken(_container, _kernel, _scope);
        }

        public bool IsRegistered(Type type)
        {
            // Simple Injector may also return a producer for unregistered concrete types, or for
            // types an unregistered-type handler supplies, so this can be true without an explicit
            // registration.
            return _kernel.GetRegistration(type) != null;
        }

        public IIocContainer Verify()
        {
            // The owning container ends registration as its own Verify does: it attaches its
            // unregistered-type handlers, then verifies.
            ((IScopedRegister)_container).Verify();

            return _resultingContainer;
        }
    }
}
