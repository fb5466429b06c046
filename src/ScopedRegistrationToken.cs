/*
 * Typed counterpart of ScopedPartialToken: each registration resolves through the scope's
 * GetOrAdd, so the container builds a T only when the scope has no cached one. Transient producers
 * do the building independently of T's own registration, which keeps the registered delegate from
 * calling itself. RegisterProperty acts immediately and returns the token, while the other methods
 * register inside the builder and return the wrapping register.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Conditions;
using Lantenix.Common.Utilities;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ScopedRegistrationToken<T> : IRegistrationToken<T>
        where T : class
    {
        private readonly IIocContainer _container;
        private readonly Container _kernel;
        private readonly IScope _scope;
        private readonly Builder<IScopedRegister> _;

        public ScopedRegistrationToken(IIocContainer container, Container kernel, IScope scope)
        {
            _container = container;
            _kernel = kernel;
            _scope = scope;
            this._ = Builder.Create((IScopedRegister)container);
        }

        public IScopedRegister AsRoot()
        {
            return _.With(() =>
            {
                // T must be concrete for Simple Injector to create this producer.
                var instanceProducer = Lifestyle.Transient.CreateProducer<T, T>(_kernel);
                _kernel
                    .Register(CreateViaScope(CreateInstance(instanceProducer)));
            });
        }

        public IScopedRegister RedirectTo<TRedirect>() where TRedirect : class, T
        {
            return _.With(() =>
            {
                // TRedirect is built directly, whatever registration TRedirect itself may have.
                var producer =
                    Lifestyle.Transient.CreateProducer<T, TRedirect>(_kernel);
                _kernel
                    .Register(CreateViaScope(CreateInstance(producer)));
            });
        }

        public IScopedRegister RedirectToACollection(params Func<IIocContainer, T>[] strategies)
        {
            return _.With(() =>
            {
                _kernel.Collection.Register<T>(strategies.Select(strategy =>
                {
                    var producer = Lifestyle.Transient.CreateProducer(() => strategy(_container), _kernel);
                    return Lifestyle.Transient.CreateRegistration(CreateViaScope(CreateInstance(producer)), _kernel);
                }));
            });
        }

        public IRegistrationToken<T> RegisterProperty<TProp>(Expression<Func<T, TProp>> property)
            where TProp : class
        {
            Condition.Requires(property)
                .IsNotNull();

            // As in RegistrationToken, the body must be a member access like x => x.Logger, and
            // the property needs exactly one match and a public setter.
            var methodInfo = typeof(T).GetProperties()
                .Single(info => info.Name == ((MemberExpression)property.Body).Member.Name)
                .GetSetMethod();

            // TProp must be concrete; any registration for TProp is bypassed, and the built value
            // is cached in the scope.
            var producer = Lifestyle.Transient
                .CreateProducer<TProp, TProp>(_kernel);

            _kernel.RegisterInitializer<T>(
                obj => { methodInfo.Invoke(obj, new object[] { CreateViaScope(CreateInstance(producer)).Invoke() }); });

            return this;
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, T> strategy)
        {
            // The strategy receives the scoped container and runs only when the scope has no
            // cached T.
            return _.With(() => { _kernel.Register(CreateViaScope(() => strategy(_container))); });
        }

        private Func<TInstance> CreateInstance<TInstance>(InstanceProducer<TInstance> producer)
            where TInstance : class
        {
            return () => producer.GetInstance();
        }

        private Func<TInstance> CreateViaScope<TInstance>(Func<TInstance> createInstance) where TInstance : class
        {
            return () => _scope.GetOrAdd(createInstance);
        }
    }
}
