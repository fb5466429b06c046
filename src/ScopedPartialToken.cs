/*
 * Registers a runtime-known service type so that every resolve goes through the scope's GetOrAdd
 * cache, keyed by a type, or by its producer for a collection element. The container builds an
 * instance only when the scope lacks one for that key. Instances come from transient producers or
 * container lookups, wrapped first by CreateInstance and then by CreateViaScope. Open generic
 * targets are served by subscribing an OpenGenericUnregisteredTypeHandler that keys the cache by
 * each closed service type.
 */
using System;
using System.Linq;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ScopedPartialToken : IPartialToken
    {
        private readonly IIocContainer _container;
        private readonly Container _kernel;
        private readonly IScope _scope;
        private readonly Type _toRedirect;
        private readonly Builder<IScopedRegister> _;

        public ScopedPartialToken(IIocContainer container, Container kernel, IScope scope, Type toRedirect)
        {
            _container = container;
            _kernel = kernel;
            _scope = scope;
            _toRedirect = toRedirect;
            this._ = Builder.Create((IScopedRegister)container);
        }

        public IScopedRegister AsRoot()
        {
            return _.With(() =>
            {
                // The producer builds _toRedirect independently of the registration below;
                // resolving _toRedirect through the container instead would call that same
                // registration again.
                var producer = Lifestyle.Transient.CreateProducer(_toRedirect, _toRedirect, _kernel);

                _kernel
                    .Register(_toRedirect, CreateViaScope(_toRedirect, CreateInstance(producer)));
            });
        }

        public IScopedRegister To(Type type)
        {
            return _.With(() =>
            {
                if (type.IsGenericTypeDefinition)
                {
                    // Example: with _toRedirect IFoo<> and type Foo<>, a request for IFoo<int> is
                    // cached under IFoo<int> and built by resolving Foo<int>.
                    _kernel.ResolveUnregisteredType += OpenGenericUnregisteredTypeHandler
                        .WithType(_toRedirect, type, _kernel, (serviceType, implementationType) =>
                            CreateViaScope(serviceType, CreateInstance(implementationType))).Handle;
                }
                else
                {
                    // The implementation is resolved through the container, so its own
                    // registration and lifestyle apply before the scope caches it under
                    // _toRedirect.
                    _kernel.Register(_toRedirect, CreateViaScope(_toRedirect, CreateInstance(type)));
                }
            });
        }

        public IScopedRegister ToACollection(Func<IIocContainer, object>[] strategies)
        {
            return _.With(() =>
            {
                _kernel.Collection.Register(
                    _toRedirect,
                    strategies.Select(strategy =>
                    {
                        // Each strategy gets its own producer, which is also the element's scope
                        // key, so every element keeps its own instance.
                        var producer =
                            Lifestyle.Transient.CreateProducer(() => strategy(_container), _kernel);
                        return Lifestyle.Transient.CreateRegistration(_toRedirect,
                            CreateViaScope(producer, CreateInstance(producer)), _kernel);
                    }));
            });
        }


        public IScopedRegister WithStrategy(Type to, Func<IIocContainer, Type, object> strategy)
        {
            return _.With(() =>
            {
                if (to.IsGenericTypeDefinition)
                {
                    // Each time the scope lacks an instance, the strategy receives the closed
                    // implementation type, for example Foo<int> for a request of IFoo<int>.
                    _kernel.ResolveUnregisteredType += OpenGenericUnregisteredTypeHandler
                        .WithStrategy(_toRedirect, to, _kernel,
                            (serviceType, implementationType) =>
                                CreateViaScope(serviceType, () => strategy(_container, implementationType))).Handle;
                }
                else
                {
                    _kernel.Register(_toRedirect,
                        CreateViaScope(_toRedirect, () => strategy(_container, to)));
                }
            });
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, object> strategy)
        {
            return _.With(() =>
            {
                _kernel.Register(_toRedirect,
                    CreateViaScope(_toRedirect, () => strategy(_container)));
            });
        }

        public Func<IIocContainer, object> NothingButReturnAsStrategy(Func<IIocContainer, object> strategy)
        {
            // The returned strategy uses the container passed at call time, not _container, and
            // still caches under _toRedirect.
            return container => CreateViaScope(_toRedirect, () => strategy(container)).Invoke();
        }

        private Func<object> CreateInstance(Type type)
        {
            return () => _kernel.GetInstance(type);
        }

        private Func<object> CreateInstance(InstanceProducer producer)
        {
            return () => producer.GetInstance();
        }


        private Func<object> CreateViaScope(object key, Func<object> createInstance)
        {
            return () => _scope.GetOrAdd(key, createInstance);
        }
    }
}
