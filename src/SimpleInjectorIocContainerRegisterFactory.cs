/*
 * Builds a new SimpleInjectorIocContainer on every Create or CreateScoped call, each given the
 * unregistered-type handler held since construction. The two methods differ only in which
 * interface the new container is returned as.
 */
using Lantenix.Common.NonNullable;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class SimpleInjectorIocContainerRegisterFactory
        : IIocContainerRegisterFactory
    {
        /// <summary>
        /// The same value is handed to every container this factory creates.
        /// </summary>
        private readonly _<IUnregisterTypeHandler> _unregisterTypeHandler;

        public SimpleInjectorIocContainerRegisterFactory(_<IUnregisterTypeHandler> unregisterTypeHandler)
        {
            _unregisterTypeHandler = unregisterTypeHandler;
        }

        public _<IIocContainerRegister> Create(string id)
        {
            return new SimpleInjectorIocContainer(_unregisterTypeHandler)
                .AsNonNullable<IIocContainerRegister>();
        }

        public _<IScopeableContainerRegister> CreateScoped(string id)
        {
            return new SimpleInjectorIocContainer(_unregisterTypeHandler)
                .AsNonNullable<IScopeableContainerRegister>();
        }
    }
}
