/*
 * Registration tokens: a typed one for a service known at compile time, and a typeless one whose
 * Redirect starts a partial token for a service type known only at runtime. Each registration
 * hands back the register, so calls can be chained.
 */
using System;
using System.Linq.Expressions;

namespace Lantenix.Common.Ioc
{
    public interface IRegistrationToken<T>
    {
        IScopedRegister AsRoot();

        IScopedRegister RedirectTo<TRedirect>() where TRedirect : class, T;

        IScopedRegister RedirectToACollection(params Func<IIocContainer, T>[] strategies);

        IRegistrationToken<T> RegisterProperty<TProp>(Expression<Func<T, TProp>> property) where TProp : class;

        IScopedRegister WithStrategy(Func<IIocContainer, T> strategy);
    }

    public interface ITypelessRegistrationToken
    {
        IPartialToken Redirect(Type type);
    }

    public interface IPartialToken
    {
        IScopedRegister AsRoot();

        IScopedRegister To(Type type);

        IScopedRegister ToACollection(params Func<IIocContainer, object>[] strategies);

        IScopedRegister WithStrategy(Type to, Func<IIocContainer, Type, object> strategy);

        IScopedRegister WithStrategy(Func<IIocContainer, object> strategy);

        Func<IIocContainer, object> NothingButReturnAsStrategy(Func<IIocContainer, object> strategy);
    }
}
