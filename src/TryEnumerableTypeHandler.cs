/*
 * Fallback for unregistered IEnumerable<>, IReadOnlyCollection<> and IList<> requests: it
 * registers a transient producer yielding an array of the item type that holds either the one
 * registered instance of that type or nothing.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using global::SimpleInjector;

    public class TryEnumerableTypeHandler
        : IUnregisterTypeHandler
    {
        private static readonly Type[] SupportedTypes = 
        {
            typeof(IEnumerable<>),
            typeof(IReadOnlyCollection<>),
            typeof(IList<>)
        };

        public void Handle(UnregisteredTypeEventArgs args, Container container)
        {
            if (args.Handled)
                return;

            if (!args.UnregisteredServiceType.IsGenericType)
                return;

            if (!SupportedTypes.Contains(args.UnregisteredServiceType.GetGenericTypeDefinition()))
                return;

            var listItemType = args.UnregisteredServiceType.GetGenericArguments().First();
            // Example: for IEnumerable<IFoo> with IFoo registered, instances holds one IFoo,
            // resolved now while the handler runs; otherwise it is empty.
            var instances = IsTheTypeRegistered(container, listItemType) ? 
                new[] { container.GetInstance(listItemType) } : 
                Array.Empty<object>();
            // An array of the item type serves IEnumerable<>, IReadOnlyCollection<> and IList<> alike.
            var items = Array.CreateInstance(listItemType, instances.Length);
            instances.CopyTo(items, 0);

            // The producer returns the same captured array on every resolution.
            args.Register(Lifestyle.Transient.CreateRegistration(args.UnregisteredServiceType, () => items, container));
        }

        private static bool IsTheTypeRegistered(Container container, Type listItemType)
        {
            return container.GetCurrentRegistrations().Any(producer => producer.ServiceType == listItemType);
        }
    }
}
