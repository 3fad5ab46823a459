using System;
using System.Collections.Generic;
using Caliburn.Micro;

namespace Core.Framework
{
    public static class ExetensionMethod
    {
        /// <summary>
        /// This method extends IDictionary<TKey, TValue> implementing new method for easy for each.
        /// </summary>
        public static void ForEach<TKey, TValue>(this IDictionary<TKey, TValue> source, Action<TValue> action)
        {
            // Visits values in the dictionary's own order; changing the dictionary inside the
            // action makes the enumerator throw.
            foreach (var entry in source)
            {
                action(entry.Value);
            }
        }
        /// <summary>
        /// This method extends ILog implementing new method for easy debug.
        /// </summary>
        public static void Debug(this ILog log, string format, params object[] args)
        {
            // The dynamic call binds to whatever Debug method the concrete logger has; any
            // failure, including no such method, is swallowed so logging never throws.
            try
            {
                ((dynamic)log).Debug(format, args);
            }
            catch { }
        }
    }
}
