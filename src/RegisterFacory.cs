/*
 * Turns a delegate into an IRegisterFactory. Both methods ignore id and call the delegate anew, so
 * whether registers share a container depends only on that delegate.
 */
using System;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class RegisterFacory : IRegisterFactory
    {
        private readonly Func<IRegister> _factoryMethod;

        public RegisterFacory(Func<IRegister> factoryMethod)
        {
            _factoryMethod = factoryMethod;
        }

        public IScopedRegister Create(string id)
        {
            return _factoryMethod().WithinTransientScope();
        }

        public IRegister CreateScoped(string id)
        {
            return _factoryMethod();
        }
    }
}
