/*
 * Typeless token bound to one container; each Redirect call starts a new partial token for the
 * named type, passing both the wrapper and its SimpleInjector container.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    using System;
    using global::SimpleInjector;

    public class TypelessRegistrationToken : ITypelessRegistrationToken
    {
        private readonly SimpleInjectorIocContainer _container;
        private readonly Container _kernel;

        public TypelessRegistrationToken(SimpleInjectorIocContainer container, Container kernel)
        {
            _container = container;
            _kernel = kernel;
        }

        public IPartialToken Redirect(Type type)
        {
            return new PartialToken(_container, _kernel, type);
        }
    }
}
