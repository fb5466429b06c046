/*
 * Fallback for unregistered IEnumerable<>, IReadOnlyCollection<> and IList<> requests: it
 * registers a transient producer yielding either the one registered instance of the item type or
 * nothing.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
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

        /// <summary>
        /// Enumerable has a single public static method named Cast, so Single finds it; it is made
        /// generic per item type below.
        /// </summary>
        private static readonly MethodInfo CastMethod = typeof(Enumerable)
            .GetMethods(BindingFlags.Static | BindingFlags.Public)
            .Single(info => info.Name == nameof(Enumerable.Cast));

        public void Handle(UnregisteredTypeEventArgs args, Container container)
        {
            if (args.Handled)
                return;

            if (!args.UnregisteredServiceType.IsGenericType)
                return;

            if (!SupportedTypes.Contains(args.UnregisteredServiceType.GetGenericTypeDefinition()))
                return;

            var listItemType = args.UnregisteredServiceType.GetGenericArguments().First();
            // Example: for IEnumerable<IFoo> with IFoo registered, castSource holds one IFoo,
            // resolved now while the handler runs; otherwise it is empty.
            var castSource = IsTheTypeRegistered(container, listItemType) ? 
                new[] { container.GetInstance(listItemType) } : 
                Array.Empty<object>();
            var items = CastMethod.MakeGenericMethod(listItemType).Invoke(null, new object[] {castSource});

            // The producer returns the same captured sequence object on every resolution.
            args.Register(Lifestyle.Transient.CreateRegistration(args.UnregisteredServiceType, () => items, container));
        }

        private static bool IsTheTypeRegistered(Container container, Type listItemType)
        {
            return container.GetCurrentRegistrations().Any(producer => producer.ServiceType == listItemType);
        }
    }
}
