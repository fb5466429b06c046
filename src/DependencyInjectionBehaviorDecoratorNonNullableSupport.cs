/*
 * Decorates another Simple Injector dependency injection behavior so that requests for a closed
 * _<> type are built here, while every other request goes to the decorated behavior. For an _<>
 * request, GetInstanceProducer turns the constructor call from BuildExpression into an instance
 * producer bound to the container. BuildExpression gets each constructor argument from the
 * decorated behavior's producers. Verify skips _<> targets and passes every other consumer on.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Lantenix.Common.NonNullable;
using Lantenix.Common.Utilities;
using SimpleInjector;
using SimpleInjector.Advanced;

namespace Lantenix.Common.Ioc.SimpleInjector
{
    public class DependencyInjectionBehaviorDecoratorNonNullableSupport : IDependencyInjectionBehavior
    {
        private readonly IDependencyInjectionBehavior _toDecorate;
        private readonly _<Container> _container;

        public DependencyInjectionBehaviorDecoratorNonNullableSupport(_<IDependencyInjectionBehavior> toDecorate, _<Container> container)
        {
            _container = container;
            _toDecorate = toDecorate.__;
        }

        public Expression BuildExpression(InjectionConsumerInfo consumer)
        {
            // Picks the first constructor with at least one parameter; First throws if the type
            // has none.
            var selectedConstructor = consumer.Target.TargetType.GetConstructors().First(info => info.GetParameters().Any());

            var arguments = selectedConstructor.GetParameters().Select(parameterInfo => new InjectionConsumerInfo(parameterInfo))
                .Select(injectionConsumerInfo => _toDecorate.GetInstanceProducer(injectionConsumerInfo, false)?.BuildExpression()).ToArray();

            return Expression.New(selectedConstructor, arguments);
        }

        public InstanceProducer GetInstanceProducer(InjectionConsumerInfo consumer, bool throwOnFailure)
        {
            var targetType = consumer.Target.TargetType;

            // Non-generic types and generic types other than _<> go straight to the decorated
            // behavior.
            if (!targetType.IsGenericType
                || targetType.GetGenericTypeDefinition() != typeof(_<>)) 
                return _toDecorate.GetInstanceProducer(consumer, throwOnFailure);

            return InstanceProducer.FromExpression(targetType,
                BuildExpression(consumer),
                _container.__);
        }

        public void Verify(InjectionConsumerInfo consumer)
        {
            var targetType = consumer.Target.TargetType;

            if (targetType.IsGenericType
                && targetType.GetGenericTypeDefinition() == typeof(_<>))
                return;
            _toDecorate.Verify(consumer);
        }
    }
}
