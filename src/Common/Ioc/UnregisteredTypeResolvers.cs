/*
 * Resolvers name a type to build for a service type nobody registered, or null when they have no
 * answer. A concrete type is answered with itself; an interface or abstract class with its
 * implementation, when the strategy finds exactly one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantenix.Common.Ioc
{
    public interface IUnregisteredTypeResolver
    {
        Type Resolve(Type type);
    }

    public interface IGetImplementationsStrategy
    {
        IEnumerable<Type> GetImplementations(Type type);
    }

    public class UnregisteredTypeResolverAllImplementations : IUnregisteredTypeResolver
    {
        public Type Resolve(Type type)
        {
            return type.IsClass && !type.IsAbstract ? type : null;
        }
    }

    public class UnregisteredTypeResolverAbstractieWithSingleImplementation : IUnregisteredTypeResolver
    {
        private readonly IGetImplementationsStrategy _getImplementationsStrategy;

        public UnregisteredTypeResolverAbstractieWithSingleImplementation(IGetImplementationsStrategy getImplementationsStrategy)
        {
            _getImplementationsStrategy = getImplementationsStrategy;
        }

        public Type Resolve(Type type)
        {
            // Interfaces count as abstract too.
            if (!type.IsAbstract)
            {
                return null;
            }

            var implementations = _getImplementationsStrategy.GetImplementations(type).Take(2).ToArray();
            return implementations.Length == 1 ? implementations[0] : null;
        }
    }

    public class GetImplementationsInLoadedTypes : IGetImplementationsStrategy
    {
        public IEnumerable<Type> GetImplementations(Type type)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.GetTypes())
                .Where(candidate => candidate.IsClass && !candidate.IsAbstract && type.IsAssignableFrom(candidate));
        }
    }
}
