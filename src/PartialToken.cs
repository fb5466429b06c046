/*
 * Registers a service type known only at runtime directly on the Simple Injector container, with
 * no scope caching. Each method performs its registration inside the builder, which hands back the
 * IScopedRegister built from the container so calls can be chained. Strategies receive that
 * wrapper container rather than the raw kernel.
 */
using System;
using System.Linq;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class PartialToken : IPartialToken
    {
        private readonly SimpleInjectorIocContainer _container;
        private readonly Container _kernel;
        private readonly Type _toRedirect;
        private readonly Builder<IScopedRegister> _;

        public PartialToken(SimpleInjectorIocContainer container, Container kernel, Type toRedirect)
        {
            _container = container;
            _kernel = kernel;
            _toRedirect = toRedirect;
            this._ = Builder.Create<IScopedRegister>(container);
        }

        public IScopedRegister To(Type type)
        {
            // Uses the container's default lifestyle, which in Simple Injector is transient unless
            // Options.DefaultLifestyle is changed.
            return _.With(() => { _kernel.Register(_toRedirect, type); });
        }

        public IScopedRegister ToACollection(Func<IIocContainer, object>[] strategies)
        {
            return _.With(() =>
            {
                // One transient registration is made per strategy, in array order, and each
                // resolve runs its strategy again.
                _kernel.Collection.Register(_toRedirect, strategies.Select(strategy =>
                    Lifestyle.Transient.CreateRegistration(_toRedirect, () => strategy(_container), _kernel)));
            });
        }

        public IScopedRegister WithStrategy(Type to, Func<IIocContainer, Type, object> strategy)
        {
            return _.With(() => { _kernel.Register(_toRedirect, () => strategy(_container, to)); });
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, object> strategy)
        {
            return _.With(() => { _kernel.Register(_toRedirect, () => strategy(_container)); });
        }

        /// <summary>
        /// Returns the strategy unchanged, since registrations here add no scope wrapper.
        /// </summary>
        public Func<IIocContainer, object> NothingButReturnAsStrategy(Func<IIocContainer, object> strategy)
        {
            return strategy;
        }

        public IScopedRegister AsRoot()
        {
            return _.With(() => { _kernel.Register(_toRedirect); });
        }
    }
}
