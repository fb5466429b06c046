/*
 * Registers a few services the way a caller would and prints what each container resolved.
 */
using System;
using System.Collections.Generic;
using Lantenix.Common.Ioc;
using Lantenix.Common.Ioc.SimpleInjector;
using SimpleInjector;

namespace Example
{
    public interface IGreeter { string Greet(); }
    public class Greeter : IGreeter { public string Greet() => "hello"; }
    public interface IClock { DateTime Now { get; } }
    public class Clock : IClock { public DateTime Now { get; } = DateTime.Now; }
    public interface IOnlyImplementation { }
    public class OnlyImplementation : IOnlyImplementation { }

    public static class Program
    {
        public static void Main()
        {
            // Resolvers for unregistered types come in this order. A concrete class answers with
            // itself. An interface or abstract class answers with its implementation only when
            // exactly one non-abstract loaded class implements it. In every other case a resolver
            // returns null.
            var container = new SimpleInjectorIocContainer(new UnregisterTypeHandler(new IUnregisteredTypeResolver[]
            {
                new UnregisteredTypeResolverAllImplementations(),
                new UnregisteredTypeResolverAbstractieWithSingleImplementation(new GetImplementationsInLoadedTypes())
            }));
            container.Register<IGreeter>().RedirectTo<Greeter>();
            // SingletonScope keeps the first instance built for each key, so both IClock lookups
            // below get the same Clock, and its Now, fixed when the Clock is built, stays the
            // same.
            container.WithinScope(new SingletonScope()).Register<IClock>().RedirectTo<Clock>();

            Console.WriteLine($"IGreeter: {container.Get<IGreeter>().GetType().Name} says {container.Get<IGreeter>().Greet()}");
            Console.WriteLine($"IClock twice, same instance: {ReferenceEquals(container.Get<IClock>(), container.Get<IClock>())}");
            // Nothing registers IOnlyImplementation, so the single-implementation resolver answers
            // it with OnlyImplementation, its only implementing class.
            Console.WriteLine($"IOnlyImplementation (unregistered): {container.Get<IOnlyImplementation>().GetType().Name}");
            Console.WriteLine($"IList<IClock> (unregistered list): {container.Get<IList<IClock>>().Count} item");

            // A second container, set up with defaults and used as a register, takes runtime Type
            // values; Verify hands back the container to resolve from.
            var register = new Container().SetupWithDefaults().ToRegister();
            register.Register().Redirect(typeof(IGreeter)).To(typeof(Greeter));
            var resolved = register.Verify();
            Console.WriteLine($"Defaults register, IGreeter: {resolved.Get<IGreeter>().GetType().Name}");
        }
    }
}
