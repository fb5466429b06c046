/*
 * Registration front end over a given SimpleInjector container whose tokens carry a scope.
 * Unscoped calls use one shared transient scope, and Verify can run diagnostics before handing
 * back the container from the provider.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;
    using global::SimpleInjector;

    public class SimpleInjectorRegister
        : IRegister, IScopedRegister, IScopeableRegister
    {
        public Container Container { get; }

        private static readonly IScope _defaultScope = new TransientScope();

        private readonly Func<IIocContainer> _containerProvider;

        private readonly bool _shouldVerify;

        public SimpleInjectorRegister(Container container, Func<IIocContainer> containerProvider, bool shouldVerify = true)
        {
            Container = container;
            _containerProvider = containerProvider;
            _shouldVerify = shouldVerify;
        }

        public IRegistrationToken<T> Register<T>() where T : class
        {
            return WithinScope(_defaultScope).Register<T>();
        }

        public ITypelessRegistrationToken Register()
        {
            return WithinScope(_defaultScope).Register();
        }

        public bool IsRegistered(Type type)
        {
            return Container.GetRegistration(type) != null;
        }

        public IIocContainer Verify()
        {
            if (_shouldVerify)
            {
                // VerifyAndDiagnose also fails on SimpleInjector diagnostic warnings, which is
                // stricter than the plain verification used by the container class.
                Container.Verify(VerificationOption.VerifyAndDiagnose);
            }

            return _containerProvider();
        }

        public IScopedRegister WithinScope(IScope scope)
        {
            // The factory captures this scope, so every token made through the returned register,
            // typed or redirected, targets it with its own service type.
            return new SimpleInjectorScopedRegister(this, (scopedRegister, type) => new ScopedPartialTokenV1(scopedRegister, Container, scope, type, _containerProvider));
        }
    }
}
