/*
 * Presents the generic IRegistrationToken<T> API on top of any IPartialToken, so both scoped and
 * unscoped partial tokens can back typed registrations. Each call is forwarded once, and typed
 * strategies are wrapped to return object.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class RegistrationTokenV1<T> : IRegistrationToken<T>
    {
        private readonly IPartialToken _scopedPartialToken;

        public RegistrationTokenV1(IPartialToken scopedPartialToken)
        {
            _scopedPartialToken = scopedPartialToken;
        }

        public IScopedRegister AsRoot()
        {
            return _scopedPartialToken.AsRoot();
        }

        public IScopedRegister RedirectTo<TRedirect>() where TRedirect : class, T
        {
            return _scopedPartialToken.To(typeof(TRedirect));
        }

        public IScopedRegister RedirectToACollection(params Func<IIocContainer, T>[] strategies)
        {
            // Each typed strategy becomes one that returns object; ToArray fixes the list before
            // it is forwarded.
            return _scopedPartialToken.ToACollection(strategies.Select(strategy =>
                new Func<IIocContainer, object>(container => strategy(container)))
                .ToArray());
        }

        public IRegistrationToken<T> RegisterProperty<TProp>(Expression<Func<T, TProp>> property) where TProp : class
        {
            // Always throws; no property registration is forwarded.
            throw new NotSupportedException();
        }

        public IScopedRegister WithStrategy(Func<IIocContainer, T> strategy)
        {
            return _scopedPartialToken.WithStrategy(container => strategy(container));
        }
    }
}
