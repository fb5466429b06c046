/*
 * Prepares a Simple Injector container for this library. It installs two fallback handlers for
 * types nobody registered, lets later registrations replace earlier ones, and wraps the container
 * as an IRegister whose resolving side uses the same container.
 */
using Lantenix.Common.ExtensionMethods;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public static class ContainerExtensions
    {
        public static IRegister ToRegister(this Container container)
        {
            return new SimpleInjectorRegister(container, () => new SimpleInjectorContainer(container), true);
        }

        public static Container SetupWithDefaults(this Container container)
        {
            return container.With(() =>
            {
                // This handler is subscribed first, so TryEnumerableTypeHandler sees each
                // unregistered request before the resolver chain below.
                new TryEnumerableTypeHandler()
                    .Pipe(x => (IUnregisterTypeHandler)x)
                    .Combine(container)
                    .EndPipe(AddUnregisteredTypeHandler);

                // Both resolvers go into one UnregisterTypeHandler; the second is given
                // implementations found among loaded types.
                new IUnregisteredTypeResolver[]
                    {
                        new UnregisteredTypeResolverAllImplementations(),
                        new GetImplementationsInLoadedTypes()
                            .Pipe(x => new UnregisteredTypeResolverAbstractieWithSingleImplementation(x))
                    }
                    .Pipe(x => new UnregisterTypeHandler(x))
                    .Pipe(x => (IUnregisterTypeHandler)x)
                    .Combine(container)
                    .EndPipe(AddUnregisteredTypeHandler);

                // Without this, Simple Injector throws when a service type is registered a second
                // time.
                container.Options.AllowOverridingRegistrations = true;
            });
        }

        /// <summary>
        /// The subscription lasts as long as the container does. The sender is ignored, and the
        /// handler always gets the container it was paired with.
        /// </summary>
        public static void AddUnregisteredTypeHandler(
            (IUnregisterTypeHandler handler, Container container) args) =>
            args.container.ResolveUnregisteredType +=
                (sender, x) => args.handler.Handle(x, args.container);
    }
}
