/*
 * Starts a registration for a type known only at runtime. It returns a ScopedPartialToken that
 * shares this token's container, kernel and scope, so its registrations use the same scope cache.
 */
using System;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ScopedTypelessRegistrationToken : ITypelessRegistrationToken
    {
        private readonly IIocContainer _container;
        private readonly Container _kernel;
        private readonly IScope _scope;

        public ScopedTypelessRegistrationToken(IIocContainer container, Container kernel, IScope scope)
        {
            _container = container;
            _kernel = kernel;
            _scope = scope;
        }

        public IPartialToken Redirect(Type type)
        {
            return new ScopedPartialToken(_container, _kernel, _scope, type);
        }
    }
}
