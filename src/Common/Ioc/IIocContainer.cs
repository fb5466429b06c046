/*
 * The resolving side of a container: hands out an instance of a service type.
 */
using System;

namespace Lantenix.Common.Ioc
{
    public interface IIocContainer
    {
        T Get<T>() where T : class;

        object Get(Type type);
    }
}
