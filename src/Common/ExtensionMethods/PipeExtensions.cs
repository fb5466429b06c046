/*
 * Lets a value flow through a chain of calls: With runs an action and hands the value back, Pipe
 * passes it to a function, Combine pairs it with a second value, and EndPipe hands it to an action
 * that ends the chain.
 */
using System;

namespace Lantenix.Common.ExtensionMethods
{
    public static class PipeExtensions
    {
        public static T With<T>(this T value, Action action)
        {
            action();
            return value;
        }

        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> function)
        {
            return function(value);
        }

        public static (T, TOther) Combine<T, TOther>(this T value, TOther other)
        {
            return (value, other);
        }

        public static void EndPipe<T>(this T value, Action<T> action)
        {
            action(value);
        }
    }
}
