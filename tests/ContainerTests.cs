/*
 * xUnit tests that register services through the typed or Type-based tokens and check what the
 * container resolves. Most tests start from NewContainer, which adds the two unregistered-type
 * resolvers. Others use a plain SimpleInjector Container with SetupWithDefaults, the register
 * factories, the open-generic handler or the non-nullable injection behavior. IFoo has two
 * implementations and IOnlyOnce has one, and that count decides what the fallback resolver can
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantenix.Common.NonNullable;
using SimpleInjector;
using SimpleInjector.Advanced;
using Xunit;

namespace Lantenix.Common.Ioc.SimpleInjector.Tests
{
    public interface IFoo { }
    public class Foo : IFoo { }
    public class OtherFoo : IFoo { }
    public interface IOnlyOnce { }
    public class OnlyOnce : IOnlyOnce { }
    public interface IBar { IFoo Foo { get; } }
    /// <summary>
    /// Bar takes its IFoo through the constructor, so a test can check which IFoo the container or
    /// a strategy passed in.
    /// </summary>
    public class Bar : IBar { public Bar(IFoo foo) { Foo = foo; } public IFoo Foo { get; } }
    public class Holder { public IFoo Foo { get; set; } }
    public interface IGen<T> { }
    public class Gen<T> : IGen<T> { }
    /// <summary>
    /// NeedsFoo asks for _&lt;IFoo&gt; rather than IFoo, so building it needs the non-nullable
    /// behavior to wrap the registered IFoo.
    /// </summary>
    public class NeedsFoo { public NeedsFoo(_<IFoo> foo) { Foo = foo; } public _<IFoo> Foo { get; } }

    /// <summary>
    /// RecordingScope records each instance it builds in Made under the given key and returns the
    /// recorded one when a key repeats, so a test can see which instances came from it.
    /// </summary>
    public class RecordingScope : IScope
    {
        public Dictionary<object, object> Made { get; } = new Dictionary<object, object>();
        public object GetOrAdd(object key, Func<object> create) => Made.TryGetValue(key, out var made) ? made : Made[key] = create();
        public T GetOrAdd<T>(Func<T> create) => (T)GetOrAdd(typeof(T), () => create());
    }

    public class ContainerTests
    {
        private static SimpleInjectorIocContainer NewContainer() =>
            new SimpleInjectorIocContainer(new UnregisterTypeHandler(new IUnregisteredTypeResolver[]
            {
                new UnregisteredTypeResolverAllImplementations(),
                new UnregisteredTypeResolverAbstractieWithSingleImplementation(new GetImplementationsInLoadedTypes())
            }));

        [Fact]
        public void TypedRegistrationResolves()
        {
            var container = NewContainer();
            container.Register<IFoo>().RedirectTo<Foo>();
            // RegisterProperty names Holder.Foo for injection, and the test expects that property
            // filled with the registered Foo.
            container.Register<Holder>().RegisterProperty(x => x.Foo).AsRoot();
            container.Register<IBar>().WithStrategy(c => new Bar(c.Get<IFoo>()));
            // The collection registration for IFoo stands beside the single one. Get<IFoo> still
            // gives Foo, and the enumerable yields both strategies' results in the order given.
            container.Register<IFoo>().RedirectToACollection(c => new Foo(), c => new OtherFoo());

            Assert.IsType<Foo>(container.Get<IFoo>());
            Assert.IsType<Foo>(container.Get<Holder>().Foo);
            Assert.IsType<Foo>(container.Get<IBar>().Foo);
            Assert.Equal(new[] { typeof(Foo), typeof(OtherFoo) }, container.Get<IEnumerable<IFoo>>().Select(x => x.GetType()));
        }

        [Fact]
        public void RuntimeTypedRegistrationResolvesAndHandsTheStrategyItsType()
        {
            var container = NewContainer();
            container.Register().Redirect(typeof(IFoo)).To(typeof(Foo));
            // The strategy gets the type passed as to, here Bar, and builds it with Activator,
            // handing the resolved IFoo to Bar's constructor.
            container.Register().Redirect(typeof(IBar)).WithStrategy(typeof(Bar), (c, type) => Activator.CreateInstance(type, c.Get<IFoo>()));
            container.Register().Redirect(typeof(IFoo)).ToACollection(c => new OtherFoo());
            container.Register().Redirect(typeof(Holder)).AsRoot();

            Assert.IsType<Foo>(container.Get(typeof(IFoo)));
            Assert.IsType<Foo>(container.Get<IBar>().Foo);
            Assert.IsType<OtherFoo>(container.Get<IEnumerable<IFoo>>().Single());
            Assert.IsType<Holder>(container.Get(typeof(Holder)));
        }

        [Fact]
        public void WithinScopeKeepsOrRebuildsAndVerifiesThroughTheScopedRegister()
        {
            var container = NewContainer();
            var scoped = container.WithinScope(new SingletonScope());
            scoped.Register<IFoo>().RedirectTo<Foo>();
            scoped.Register().Redirect(typeof(IGen<>)).To(typeof(Gen<>));
            scoped.Register().Redirect(typeof(IFoo)).ToACollection(c => new Foo(), c => new OtherFoo());
            // Holder is registered through another scoped register of the same container. The
            // container from scoped.Verify still resolves it, and the transient scope builds it
            // anew each time.
            container.WithinScope(new TransientScope()).Register<Holder>().AsRoot();
            var resolved = scoped.Verify();

            Assert.Same(resolved.Get<IFoo>(), resolved.Get<IFoo>());
            Assert.NotSame(resolved.Get<Holder>(), resolved.Get<Holder>());
            Assert.IsType<Gen<int>>(resolved.Get<IGen<int>>());
            // IBar was never registered, yet its enumerable resolves to an empty one instead of
            // failing.
            Assert.Empty(resolved.Get<IEnumerable<IBar>>());
            Assert.Equal(new[] { typeof(Foo), typeof(OtherFoo) }, resolved.Get<IEnumerable<IFoo>>().Select(x => x.GetType()));
        }

        [Fact]
        public void FallbacksServeUnregisteredTypesAfterFinalization()
        {
            var container = NewContainer();
            container.Verify();

            Assert.Empty(container.Get<IEnumerable<IBar>>());
            Assert.IsType<OnlyOnce>(container.Get<IOnlyOnce>());
            // IFoo has two implementations, Foo and OtherFoo, so the single-implementation
            // resolver takes two and returns null, and the concrete-class resolver refuses an
            // interface.
            Assert.Throws<ActivationException>(() => container.Get<IFoo>());
        }

        [Fact]
        public void EnumerableFallbackServesListsAndReadOnlyCollections()
        {
            var container = new Container().SetupWithDefaults();
            container.Register<IFoo, Foo>();

            // The list holds the one registered Foo. Holder was never registered, so its read-only
            // collection is empty.
            Assert.IsType<Foo>(container.GetInstance<IList<IFoo>>().Single());
            Assert.Empty(container.GetInstance<IReadOnlyCollection<Holder>>());
        }

        [Fact]
        public void DefaultsRegisterResolvesEveryScopeAndLetsALaterRegistrationReplace()
        {
            var register = new Container().SetupWithDefaults().ToRegister();
            var ownScope = new RecordingScope();
            register.Register<IFoo>().RedirectTo<OtherFoo>();
            // Both registrations target IFoo, and the test expects the later one, Foo, to win.
            register.Register<IFoo>().RedirectTo<Foo>();
            register.Register().Redirect(typeof(IBar)).To(typeof(Bar));
            register.WithinScope(new SingletonScope()).Register<IOnlyOnce>().WithStrategy(c => new OnlyOnce());
            register.WithinScope(ownScope).Register().Redirect(typeof(Holder)).AsRoot();
            register.WithinScope(ownScope).Register().Redirect(typeof(IGen<>)).To(typeof(Gen<>));
            register.WithinScope(ownScope).Register().Redirect(typeof(IFoo)).ToACollection(c => new Foo(), c => new OtherFoo());
            var container = register.Verify();

            Assert.IsType<Foo>(container.Get<IFoo>());
            Assert.NotSame(container.Get<IBar>(), container.Get<IBar>());
            Assert.Same(container.Get<IOnlyOnce>(), container.Get<IOnlyOnce>());
            Assert.Contains(container.Get<Holder>(), ownScope.Made.Values);
            Assert.IsType<Gen<int>>(container.Get<IGen<int>>());
            Assert.IsType<Gen<string>>(container.Get<IGen<string>>());
            Assert.Equal(new[] { typeof(Foo), typeof(OtherFoo) }, container.Get<IEnumerable<IFoo>>().Select(x => x.GetType()));
        }

        [Fact]
        public void RegisterFactoriesGiveASeparateContainerEachCall()
        {
            var factory = new DefaultRegisterFacory();
            var injectorFactory = new SimpleInjectorRegisterFactory(new TryEnumerableTypeHandler());
            // Each factory gives two registers under different ids. Conflicting IFoo targets
            // resolving separately show that the two do not share a container. The cast gives both
            // tuples the same element types.
            foreach (var (first, second) in new[]
                     {
                         (factory.Create("a"), (IScopedRegister)factory.CreateScoped("b")),
                         (injectorFactory.Create("a"), injectorFactory.CreateScoped("b"))
                     })
            {
                first.Register<IFoo>().RedirectTo<Foo>();
                second.Register<IFoo>().RedirectTo<OtherFoo>();

                Assert.IsType<Foo>(first.Verify().Get<IFoo>());
                Assert.IsType<OtherFoo>(second.Verify().Get<IFoo>());
            }
        }

        [Fact]
        public void OpenGenericHandlerServesClosedTypesAndRefusesAClosedType()
        {
            var container = new Container();
            // WithType ties the open IGen<> to Gen<>, and its strategy turns the closed
            // implementation type into a factory. Handle is subscribed to SimpleInjector's event
            // for types nothing registered.
            container.ResolveUnregisteredType += OpenGenericUnregisteredTypeHandler
                .WithType(typeof(IGen<>), typeof(Gen<>), container, (service, type) => () => Activator.CreateInstance(type)).Handle;

            Assert.IsType<Gen<string>>(container.GetInstance<IGen<string>>());
            Assert.Throws<ArgumentException>(() =>
                OpenGenericUnregisteredTypeHandler.WithStrategy(typeof(IGen<int>), container, type => () => null));
        }

        [Fact]
        public void NonNullableBehaviorInjectsTheRegisteredService()
        {
            var container = new Container();
            // The decorator adds support for _ parameters around the container's own injection
            // behavior. Both of its arguments are wrapped in _, so neither can be null.
            container.Options.DependencyInjectionBehavior = new DependencyInjectionBehaviorDecoratorNonNullableSupport(
                new _<IDependencyInjectionBehavior>(container.Options.DependencyInjectionBehavior), new _<Container>(container));
            container.Register<IFoo, Foo>();

            Assert.IsType<Foo>(container.GetInstance<NeedsFoo>().Foo.__);
        }
    }
}
