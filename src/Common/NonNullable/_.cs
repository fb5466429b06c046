/*
 * A value that is never null: the constructor refuses null, and __ holds the value.
 */
using System;

namespace Lantenix.Common.NonNullable
{
    public class _<T>
    {
        public _(T value)
        {
            __ = value ?? throw new ArgumentNullException(nameof(value));
        }

        public T __ { get; }
    }
}
