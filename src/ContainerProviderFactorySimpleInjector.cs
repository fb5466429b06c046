/*
 * Adapts ContainerProviderFactoryTemplate to IContainerProviderFactory. All work happens in the
 * template, which is built once in the constructor and reused by every Create call.
 */
namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class ContainerProviderFactorySimpleInjector : IContainerProviderFactory
    {
        private readonly ContainerProviderFactoryTemplate _containerProviderFactoryTemplate;

        public ContainerProviderFactorySimpleInjector(
            IGetImplementationsStrategy getImplementationStrategy,
            IRegisterFactory iocContainerRegisterFactory)
        {
            // The template takes the register factory first, the reverse of this constructor's
            // parameter order.
            _containerProviderFactoryTemplate = new ContainerProviderFactoryTemplate(iocContainerRegisterFactory, getImplementationStrategy);
        }

        public IIocContainerProvider Create()
        {
            return _containerProviderFactoryTemplate.Create();
        }
    }
}
