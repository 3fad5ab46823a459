// Stand-in for Caliburn.Micro 1.x: IoC, the static service locator the bootstrapper fills in.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Caliburn.Micro
{
    public static class IoC
    {
        public static Func<Type, string, object> GetInstance = (service, key) => throw new InvalidOperationException("IoC is not initialized.");

        public static Func<Type, IEnumerable<object>> GetAllInstances = service => throw new InvalidOperationException("IoC is not initialized.");

        /// <summary>
        /// Does nothing until set, whereas Caliburn.Micro's default throws as GetInstance does.
        /// </summary>
        public static Action<object> BuildUp = instance => { };

        public static T Get<T>() { return (T)GetInstance(typeof(T), null); }

        public static T Get<T>(string key) { return (T)GetInstance(typeof(T), key); }

        public static IEnumerable<T> GetAll<T>() { return GetAllInstances(typeof(T)).Cast<T>(); }
    }
}
