using System.Reflection;
using Caliburn.Micro;
using System;

namespace Core.Framework.Services
{
    public static class ExtensionMethods
    {

        private static readonly Random getrandom = new Random(); 
        private static readonly object syncLock = new object();

        /// <summary>
        /// Gets the name of the executing assembly.
        /// </summary>
        public static string GetExecutingAssemblyName()
        {
            return Assembly.GetExecutingAssembly().GetAssemblyName();
        }

        /// <summary>
        /// The short name of the assembly, as pack URIs ("Name;component/...") want it.
        /// </summary>
        public static string GetAssemblyName(this Assembly assembly)
        {
            return assembly.GetName().Name;
        }

        public static int GetRandomNumber(int min, int max)
        {
            // System.Random is not thread-safe, so all callers share one instance under a lock.
            // The max is exclusive: (1, 6) gives 1 to 5.
            lock (syncLock)
            { // synchronize
                return getrandom.Next(min, max);
            }
        }
    }
}
