/*
 * Registers a runtime-known service type by choosing a Simple Injector lifestyle from the scope,
 * instead of wrapping delegates. The register passed in is only handed back for chaining. Every
 * strategy asks containerProvider for the container at resolve time, not at registration.
 */
using System;
using System.Linq;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ScopedPartialTokenV1 : IPartialToken
    {
        private readonly Container _simpleInjector;
        private readonly IScope _scope;
        private readonly Type _type;
        private readonly Func<IIocContainer> _containerProvider;
        private readonly Builder<IScopedRegister> _;

        public ScopedPartialTokenV1(IScopedRegister register, Container simpleInjector, IScope scope, Type type,
            Func<IIocContainer> containerProvider)
        {
            _simpleInjector = simpleInjector;
            _scope = scope;
            _type = type;
            _containerProvider = containerProvider;
            this._ = new Builder<IScopedRegister>(register);
        }

        public IScopedRegister AsRoot()
        {
            // This is a self-registration, so _type must be concrete for Simple Injector to build
            // it.
            return _.With(() => { _simpleInjector.Register(_type, _type, GetLifestyle()); });
        }

        public IScopedRegister To(Type type)
        {
            return _.With(() => { _simpleInjector.Register(_type, type, GetLifestyle()); });
        }

        private Lifestyle GetLifestyle()
        {
            // SingletonScope and TransientScope map to the built-in lifestyles. Any other scope
            // gets a custom lifestyle whose instances are cached in that scope under the factory
            // of their own registration (one per closed generic type or collection element), so
            // the container's factory runs only when the scope has none.
            return _scope switch
            {
                SingletonScope _ => Lifestyle.Singleton,
                TransientScope _ => Lifestyle.Transient,
                _ => Lifestyle.CreateCustom("objectscope",
                    instanceFactory => delegate { return _scope.GetOrAdd(instanceFactory, instanceFactory.Invoke); })
            };
        }

        public IScopedRegister ToACollection(params Func<IIocContainer, object>[] strategies)
        {
            return _.With(() =>
            {
                // GetLifestyle is called once per strategy, so each element gets its own lifestyle
                // object, and ToArray creates all the registrations right away.
                _simpleInjector.Collection.Register(_type, strategies
                    .Select(strategy => GetLifestyle()
                        .CreateRegistration(_type, () => strategy.Invoke(_containerProvider.Invoke()), _simpleInjector))
                    .ToArray());
            });
        }

        public IScopedRegister WithStrategy(Type to, Func<IIocContainer, Type, object> strategy)
        {
            return _.With(() =>
            {
                // to is passed to the strategy as given, while the registration is made for _type.
                _simpleInjector.Register(_type, () => strategy.Invoke(_containerProvider.Invoke(), to),
                    GetLifestyle());
            });
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, object> strategy)
        {
            return _.With(() =>
            {
                _simpleInjector.Register(_type, () => strategy.Invoke(_containerProvider.Invoke()), GetLifestyle());
            });
        }

        public Func<IIocContainer, object> NothingButReturnAsStrategy(Func<IIocContainer, object> strategy)
        {
            // Always throws NotSupportedException.
            throw new NotSupportedException("geen idee nog");
        }
    }
}
