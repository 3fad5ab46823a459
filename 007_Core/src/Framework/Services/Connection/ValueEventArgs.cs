/*
 * Wraps a single value of any type as event data, fixed at construction.
 */
using System;

namespace Core.Framework.Services.Connection
{
	public class ValueEventArgs<T> : EventArgs
	{
        public T Value { get; private set; }

        public ValueEventArgs(T value)
        {
            Value = value;
        }
	}
}
