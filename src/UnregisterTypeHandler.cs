/*
 * Pluggable fallback that asks each resolver in turn for a type to stand in for an unregistered
 * service, then registers that type as transient.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System.Collections.Generic;
    using System.Linq;
    using Conditions;
    using global::SimpleInjector;

    public class UnregisterTypeHandler
        : IUnregisterTypeHandler
    {
        private readonly IEnumerable<IUnregisteredTypeResolver> _unregisteredTypeResolvers;

        public UnregisterTypeHandler(IEnumerable<IUnregisteredTypeResolver> unregisteredTypeResolvers)
        {
            _unregisteredTypeResolvers = unregisteredTypeResolvers;
        }

        public static UnregisterTypeHandler Create(IEnumerable<IUnregisteredTypeResolver> unregisteredTypeResolvers)
        {
            return new UnregisterTypeHandler(unregisteredTypeResolvers);
        }

        public void Handle(UnregisteredTypeEventArgs args, Container container)
        {
            if(args.Handled)
                return;
            
            Condition.Requires(args.UnregisteredServiceType).IsNotNull();

            // Select is lazy, so FirstOrDefault stops at the first non-null answer and later
            // resolvers are never asked; for example, a resolver mapping IFoo to Foo makes IFoo
            // resolve to a new Foo each time.
            var type = _unregisteredTypeResolvers
                .Select(resolver => resolver.Resolve(args.UnregisteredServiceType))
                .FirstOrDefault(resolvedType => resolvedType != null);

            if (type == null || type.IsValueType)
            {
                return;
            }

            args.Register(Lifestyle.Transient.CreateRegistration(type, container));
        }
    }
}
