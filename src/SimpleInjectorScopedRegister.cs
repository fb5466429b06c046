/*
 * Scoped register that turns every registration, typed or typeless, into a partial token from the
 * supplied factory. It forwards lookups and verification to the owning register.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;

    public class SimpleInjectorScopedRegister
        : IScopedRegister, ITypelessRegistrationToken
    {
        private readonly SimpleInjectorRegister _register;
        private readonly Func<IScopedRegister, Type, IPartialToken> _partialTokenFactory;

        public SimpleInjectorScopedRegister(SimpleInjectorRegister register, Func<IScopedRegister, Type, IPartialToken> partialTokenFactory)
        {
            _register = register;
            _partialTokenFactory = partialTokenFactory;
        }

        public IRegistrationToken<T> Register<T>() where T : class
        {
            // The typed token wraps the partial token the factory builds for typeof(T).
            return new RegistrationTokenV1<T>(_partialTokenFactory(this, typeof(T)));
        }

        public ITypelessRegistrationToken Register()
        {
            // The instance itself serves as the typeless token, since Redirect below builds the
            // partial token for whatever type is named.
            return this;
        }

        public bool IsRegistered(Type type)
        {
            return _register.IsRegistered(type);
        }

        public IIocContainer Verify()
        {
            return _register.Verify();
        }

        public IPartialToken Redirect(Type type)
        {
            return _partialTokenFactory(this, type);
        }
    }
}
