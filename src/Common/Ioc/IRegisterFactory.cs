/*
 * Hands out registers by id.
 */
namespace Lantenix.Common.Ioc
{
    public interface IRegisterFactory
    {
        IScopedRegister Create(string id);

        IRegister CreateScoped(string id);
    }
}
