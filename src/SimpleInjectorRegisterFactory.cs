/*
 * Hands out a fresh container for each request, each wired to the one unregistered-type handler
 * given to the factory.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class SimpleInjectorRegisterFactory : IRegisterFactory
    {
        private readonly IUnregisterTypeHandler _unregisterTypeHandler;

        public SimpleInjectorRegisterFactory(IUnregisterTypeHandler unregisterTypeHandler)
        {
            _unregisterTypeHandler = unregisterTypeHandler;
        }

        public IScopedRegister Create(string id)
        {
            // Every call yields a separate container with its own registrations, sharing only the
            // handler.
            return new SimpleInjectorIocContainer(_unregisterTypeHandler);
        }

        public IRegister CreateScoped(string id)
        {
            return new SimpleInjectorIocContainer(_unregisterTypeHandler);
        }
    }
}
