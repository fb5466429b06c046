/*
 * Stand-in for the NuGet package Conditions, which is not served here. It holds only what the
 * library calls: Condition.Requires(value) with IsTrue() and IsNotNull(), each throwing when its
 * condition fails.
 */
using System;

namespace Conditions
{
    public static class Condition
    {
        public static Requirement<T> Requires<T>(T value)
        {
            return new Requirement<T>(value);
        }
    }

    public class Requirement<T>
    {
        public Requirement(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public Requirement<T> IsNotNull()
        {
            if (Value == null)
            {
                throw new ArgumentNullException(nameof(Value), "The value should not be null.");
            }

            return this;
        }
    }

    public static class RequirementExtensions
    {
        public static Requirement<bool> IsTrue(this Requirement<bool> requirement)
        {
            if (!requirement.Value)
            {
                throw new ArgumentException("The value should be true.");
            }

            return requirement;
        }
    }
}
