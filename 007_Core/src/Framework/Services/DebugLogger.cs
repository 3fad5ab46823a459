using Caliburn.Micro;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Framework.Services
{
    /// <summary>
    /// Writes to System.Diagnostics.Debug output, so messages only appear in builds where
    /// Debug.WriteLine is compiled in.
    /// </summary>
    internal class DebugLogger : ILog
    {
        private readonly Type _type;
        private IList<string> _excludedAssembly;

        public DebugLogger(Type type)
        {
            _type = type;
            _excludedAssembly = new List<string>();
        }

        /// <summary>
        /// Messages are suppressed when the logged type's assembly name matches any of these names
        /// exactly (case-sensitive).
        /// </summary>
        public DebugLogger(Type type, params string[] excludedAssembly)
        {
            _type = type;
            _excludedAssembly = excludedAssembly.ToList<string>();
        }

        /// <summary>
        /// Produces e.g. "[2024-...T...]MyAssembly-&gt;MyType:text", using the round-trip "o"
        /// timestamp; the format string goes through string.Format, so literal braces in it must be
        /// doubled.
        /// </summary>
        private string CreateLogMessage(string format, params object[] args)
        {
            return string.Format("[{0}]{1}->{2}:{3}", DateTime.Now.ToString("o"),
                                    _type.Assembly.GetName().Name,
                                    _type.Name,
                                    string.Format(format, args));
        }

        #region ILog Members

        public void Error(Exception exception)
        {
            if(this.ExcludeAssembly(_excludedAssembly.ToArray<string>()))
                System.Diagnostics.Debug.WriteLine(CreateLogMessage(exception.ToString()), "ERROR");
        }

        public void Info(string format, params object[] args)
        {
            if (this.ExcludeAssembly(_excludedAssembly.ToArray<string>()))
                System.Diagnostics.Debug.WriteLine(CreateLogMessage(format, args), "INFO");
        }

        public void Warn(string format, params object[] args)
        {
            if (this.ExcludeAssembly(_excludedAssembly.ToArray<string>()))
                System.Diagnostics.Debug.WriteLine(CreateLogMessage(format, args), "WARN");
        }

        public void Debug(string format, params object[] args)
        {
            if (this.ExcludeAssembly(_excludedAssembly.ToArray<string>()))
                System.Diagnostics.Debug.WriteLine(CreateLogMessage(format, args), "DEBUG");
        }

        /// <summary>
        /// Returns true when the assembly is NOT listed, meaning the message should be written; an
        /// empty list always returns true.
        /// </summary>
        private Boolean ExcludeAssembly(params string[] assemblyNames)
        {
            var exclude = assemblyNames.FirstOrDefault(x => _type.Assembly.GetName().Name == x);
            if (exclude != null)
                return false;

            return true;
        }
        #endregion
    }
}
