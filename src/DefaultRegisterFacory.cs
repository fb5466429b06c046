/*
 * Each factory call builds a brand-new container with the default handlers, so no registrations
 * are shared between registers.
 */
using Lantenix.Common.ExtensionMethods;
using SimpleInjector;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class DefaultRegisterFacory : RegisterFacory
    {
        public DefaultRegisterFacory() : base(() => new Container().SetupWithDefaults().ToRegister())
        {
        }
    }
}
