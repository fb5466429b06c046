/*
 * Wraps one SimpleInjector container that registration tokens write into and the Get methods read
 * from. The first Get or Verify call runs a one-time finalization that attaches two fallback
 * handlers for unregistered types and verifies the container. SimpleInjector locks a container
 * once it is verified, so all registrations must be made before then.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;
    using System.Threading;
    using global::SimpleInjector;
    using ExtensionMethods;
    using Utilities;
    using static Conditions.Condition;

    public class SimpleInjectorIocContainer
        : IIocContainer, IRegister, IScopedRegister, IScopeableRegister
    {
        private readonly IUnregisterTypeHandler _unregisterTypeHandler;

        private readonly Container _container;

        /// <summary>
        /// Finalization flag: 0 until the first finalization starts, -1 while it runs, then 1 for
        /// good.
        /// </summary>
        private int _finalized;

        private readonly object _finalizationLock = new object();

        public SimpleInjectorIocContainer(IUnregisterTypeHandler unregisterTypeHandler)
        {
            _unregisterTypeHandler = unregisterTypeHandler;
            _container = CreateContainer();
        }

        public T Get<T>()
            where T : class
        {
            EnsureFinalisation();
            return _container.GetInstance<T>();
        }

        public object Get(Type type)
        {
            EnsureFinalisation();
            return _container.GetInstance(type);
        }

        public ITypelessRegistrationToken Register()
        {
            return new TypelessRegistrationToken(this, _container);
        }

        public bool IsRegistered(Type type)
        {
            return _container.GetRegistration(type) != null;
        }

        public IRegistrationToken<T> Register<T>()
            where T : class
        {
            return new RegistrationToken<T>(this, _container);
        }

        private static Container CreateContainer()
        {
            // Overriding is allowed, so a later registration for the same service type replaces
            // the earlier one instead of throwing.
            return new Container
            {
                Options =
                {
                    AllowOverridingRegistrations = true
                }
            };
        }

        public IScopedRegister WithinScope(IScope scope)
        {
            return new ScopedRegister(this, _container, scope, this);
        }

        public void EnsureFinalisation()
        {
            // Cheap early exit once finalized; the lock lets a single caller run finalization and
            // makes other threads wait until it has ended, while a call made from within the
            // finalization itself returns at once.
            if (Volatile.Read(ref _finalized) == 1)
            {
                return;
            }

            lock (_finalizationLock)
            {
                if (_finalized != 0)
                {
                    return;
                }

                _finalized = -1;
                try
                {
                    FinalizeRegistration();
                }
                finally
                {
                    Volatile.Write(ref _finalized, 1);
                }
            }
        }

        private void FinalizeRegistration()
        {
            RegisterUnregisteredTypeHandlers();

            _container.Verify(VerificationOption.VerifyOnly);
        }

        private void RegisterUnregisteredTypeHandlers()
        {
            // The collection handler is attached first, so it sees a request before the pluggable
            // handler; each handler returns when the request is already handled.
            _container.ResolveUnregisteredType += (s, e) => { new TryEnumerableTypeHandler().Handle(e, _container); };

            _container.ResolveUnregisteredType += (s, e) =>
            {
                _unregisterTypeHandler.Handle(e, _container);
            };
        }

        public IIocContainer Verify()
        {
            EnsureFinalisation();
            return this;
        }
    }
}
