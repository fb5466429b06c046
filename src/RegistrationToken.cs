/*
 * Registers a service known at compile time directly on Simple Injector, without scope caching.
 * The registration methods run inside the builder and return the wrapping IScopedRegister.
 * RegisterProperty returns the token itself, so more properties can be added.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Conditions;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class RegistrationToken<T> : IRegistrationToken<T>
        where T : class
    {
        private readonly SimpleInjectorIocContainer _container;
        private readonly Container _kernel;
        private readonly Builder<IScopedRegister> _;

        public RegistrationToken(SimpleInjectorIocContainer container, Container kernel)
        {
            _container = container;
            _kernel = kernel;
            this._ = Builder.Create<IScopedRegister>(container);
        }

        public IScopedRegister AsRoot()
        {
            return _.With(() => { _kernel.Register<T>(); });
        }

        public IScopedRegister RedirectTo<TRedirect>() where TRedirect : class, T
        {
            return _.With(() => { _kernel.Register<T, TRedirect>(); });
        }

        public IScopedRegister RedirectToACollection(Func<IIocContainer, T>[] strategies)
        {
            return _.With(() =>
            {
                _kernel.Collection.Register<T>(strategies.Select(strategy =>
                    Lifestyle.Transient.CreateRegistration<T>(() => strategy(_container), _kernel)));
            });
        }

        public IRegistrationToken<T> RegisterProperty<TProp>(Expression<Func<T, TProp>> property) where TProp : class
        {
            Condition.Requires(property)
                .IsNotNull();

            // The lambda body must be a plain member access such as x => x.Logger, or the cast
            // throws. Single throws unless exactly one public property has that name, and a
            // property without a public setter leaves methodInfo null.
            var methodInfo = typeof(T).GetProperties()
                .Single(info => info.Name == ((MemberExpression)property.Body).Member.Name)
                .GetSetMethod();

            // Runs after every T the container creates and fills the property with a fresh
            // resolution of TProp.
            _kernel.RegisterInitializer<T>(obj => { methodInfo.Invoke(obj, new object[] { _kernel.GetInstance<TProp>() }); });

            return this;
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, T> strategy)
        {
            return _.With(() => { _kernel.Register(() => strategy(_container)); });
        }
    }
}
