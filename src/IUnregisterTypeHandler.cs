/*
 * Contract for code that may supply a registration for unregistered types.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using global::SimpleInjector;

    public interface IUnregisterTypeHandler
    {
        void Handle(UnregisteredTypeEventArgs args, Container container);
    }
}
