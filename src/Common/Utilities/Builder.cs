/*
 * Holds a value and hands it back after running an action, so that a method can do its work and
 * return that value in one expression.
 */
using System;

namespace Lantenix.Common.Utilities
{
    public class Builder<T>
    {
        private readonly T _value;

        public Builder(T value)
        {
            _value = value;
        }

        public T With(Action action)
        {
            action();
            return _value;
        }
    }

    public static class Builder
    {
        public static Builder<T> Create<T>(T value)
        {
            return new Builder<T>(value);
        }
    }
}
