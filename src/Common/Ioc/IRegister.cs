/*
 * The registering side of a container. An IScopedRegister makes registrations and ends them with
 * Verify, which hands back the container to resolve from; an IScopeableRegister hands out one that
 * registers within a given scope. An IRegister does both.
 */
using System;

namespace Lantenix.Common.Ioc
{
    public interface IScopedRegister
    {
        IRegistrationToken<T> Register<T>() where T : class;

        ITypelessRegistrationToken Register();

        bool IsRegistered(Type type);

        IIocContainer Verify();
    }

    public interface IScopeableRegister
    {
        IScopedRegister WithinScope(IScope scope);
    }

    public interface IRegister : IScopedRegister, IScopeableRegister
    {
    }

    public static class ScopeableRegisterExtensions
    {
        public static IScopedRegister WithinTransientScope(this IScopeableRegister register)
        {
            return register.WithinScope(new TransientScope());
        }
    }
}
