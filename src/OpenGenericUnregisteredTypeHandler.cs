/*
 * Serves closed versions of one open generic service type that was never registered, by answering
 * the container's unregistered-type event with a transient registration. The factory methods build
 * the object creator. The two overloads that take a target type close that target with the
 * requested type's arguments before handing it to the caller's creator. The creator runs once per
 * handled request, and the Func<object> it returns runs on every resolve.
 */
using System;
using Conditions;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class OpenGenericUnregisteredTypeHandler
    {
        private readonly Type _toRedirect;
        private readonly Container _container;
        private readonly Func<Type, Func<object>> _objectCreator;

        public OpenGenericUnregisteredTypeHandler(Type toRedirect, Container container, Func<Type, Func<object>> objectCreator)
        {
            _toRedirect = toRedirect;
            _container = container;
            _objectCreator = objectCreator;
            // The fields are set before this check, but a closed or non-generic toRedirect still
            // makes the constructor throw.
            Condition.Requires(toRedirect.IsGenericTypeDefinition)
                .IsTrue();
        }

        public void Handle(object sender, UnregisteredTypeEventArgs args)
        {
            // Another handler has already supplied a registration, so nothing more is added.
            if (args.Handled)
            {
                return;
            }

            if (!args.UnregisteredServiceType.IsGenericType)
            {
                return;
            }

            if (args.UnregisteredServiceType.GetGenericTypeDefinition() != _toRedirect)
            {
                return;
            }


            // Example: with toRedirect IFoo<>, a request for IFoo<int> passes the checks, and the
            // creator receives IFoo<int>.
            args.Register(
                Lifestyle.Transient.CreateRegistration(
                    args.UnregisteredServiceType,
                    _objectCreator(args.UnregisteredServiceType),
                    _container));
        }

        public static OpenGenericUnregisteredTypeHandler WithStrategy(Type toRedirect, Container container, Func<Type, Func<object>> objectCreator)
        {
            return new OpenGenericUnregisteredTypeHandler(toRedirect, container, objectCreator);
        }

        public static OpenGenericUnregisteredTypeHandler WithStrategy(Type toRedirect, Type to, Container container, Func<Type, Type, Func<object>> objectCreator)
        {
            Condition.Requires(to.IsGenericTypeDefinition)
                .IsTrue();

            // Example: with to Foo<>, a request for IFoo<int> yields Foo<int>. MakeGenericType
            // throws if the argument count or the constraints do not fit.
            return new OpenGenericUnregisteredTypeHandler(
                toRedirect,
                container,
                unregisteredType => objectCreator(
                    unregisteredType,
                    to.MakeGenericType(unregisteredType.GenericTypeArguments)));
        }


        /// <summary>
        /// Behaves exactly like the WithStrategy overload that also takes a target type.
        /// </summary>
        public static OpenGenericUnregisteredTypeHandler WithType(Type toRedirect, Type to, Container container,
            Func<Type, Type, Func<object>> objectCreator)
        {
            Condition.Requires(to.IsGenericTypeDefinition)
                .IsTrue();

            return new OpenGenericUnregisteredTypeHandler(
                toRedirect,
                container,
                unregisteredType => objectCreator(
                    unregisteredType,
                    to.MakeGenericType(unregisteredType.GenericTypeArguments)));
        }
    }
}
