/*
 * Builds timestamped log lines tagged with a level, the logged type's assembly name and the type
 * name. Each line is appended to the shared log view model's message list on the UI thread and
 * written to debug output. Every public level method first checks the type's assembly against the
 * exclusion list given at construction, and logs only when that assembly is not listed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using Caliburn.Micro;
using Core.Framework.Plugins;
using Core.Modules.Log.ViewModels;
using Core.Modules.Log.Views;
using Core.Modules.Factory;
using Core.Framework.Menus;
using Core.Framework;
using MelviLix.Audio;
using System.Xml.Serialization;
using System.Windows;

namespace Core.Modules.Log
{
    public class Logger : ILog
    {
        readonly System.Type _type;
        IList<string> _excludedAssembly;


        public Logger(Type type)
        {
            _type = type;
            _excludedAssembly = new List<string>();
        }

        /// <summary>
        /// The names are assembly simple names; a type from any of them produces no log output.
        /// </summary>
        public Logger(Type type, params string[] excludedAssembly)
        {
            _type = type;
            _excludedAssembly = excludedAssembly.ToList();
        }

        string CreateLogMessage(string format, params object[] args)
        {
            string logmessage = string.Format("[{0}]{1}->{2}:{3}", DateTime.Now.ToString("o"), _type.Assembly.GetName().Name, _type.Name, string.Format(format, args));
            Execute.OnUIThread(() => IoC.Get<LogViewModel>().LogMessages.Add(logmessage));
            return logmessage;
        }

        string CreateLogMessage(string format, string level, params object[] args)
        {
            // Example: Info("x={0}", 5) for type Foo in assembly Bar gives "[INFO ] [<round-trip
            // timestamp>]Bar->Foo:x=5". The level comes first, with the trailing space its caller
            // passes.
            string logmessage = string.Format("[{0}] [{1}]{2}->{3}:{4}", level,DateTime.Now.ToString("o"), _type.Assembly.GetName().Name, _type.Name, string.Format(format, args));
            // The log view model is resolved from IoC on every call, and the add is marshalled
            // because the collection is bound to the UI.
            Execute.OnUIThread(() => IoC.Get<LogViewModel>().LogMessages.Add(logmessage));
            // The level also serves as the debug-output category, so it prefixes the written line.
            System.Diagnostics.Debug.WriteLine(logmessage, level);
            return logmessage;
        }

        public void Error(Exception exception)
        {
            // ExcludeAssembly returns true when the assembly is not listed, so the message is
            // written only in that case.
            if (ExcludeAssembly(_excludedAssembly.ToArray())) CreateLogMessage("{0}", "ERROR", exception.ToString());
        }

        public void Info(string format, params object[] args)
        {
            if (ExcludeAssembly(_excludedAssembly.ToArray())) CreateLogMessage(format, "INFO ",args);
        }

        public void Warn(string format, params object[] args)
        {
            if (ExcludeAssembly(_excludedAssembly.ToArray())) CreateLogMessage(format, "WARN ",args);
        }

        public void Debug(string format, params object[] args)
        {
            if (ExcludeAssembly(_excludedAssembly.ToArray())) CreateLogMessage(format, "DEBUG ", args);
        }

        bool ExcludeAssembly(params string[] assemblyNames)
        {
            // Each listed name must match the assembly simple name exactly and case-sensitively.
            // With an empty list FirstOrDefault yields null and logging goes ahead.
            string text = assemblyNames.FirstOrDefault(x => _type.Assembly.GetName().Name == x);
            if (text != null) return false;
            return true;
        }
    }
}
