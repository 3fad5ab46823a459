using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using Caliburn.Micro;
using Core.Framework.Services;
using Core.Modules.Log;

namespace Melvilix
{
    /// <summary>
    /// Start of the program: composes the exe and every assembly beside it with MEF and shows the
    /// imported IShell. Declared as a resource in App.xaml.
    /// </summary>
    public class AppBootstrapper : Bootstrapper<IShell>
    {
        private CompositionContainer m_container;

        public AppBootstrapper()
        {
        }

        /// <summary>
        /// Without the application (useApplication false) only the composition runs, nothing is shown.
        /// </summary>
        public AppBootstrapper(bool useApplication)
            : base(useApplication)
        {
        }

        /// <summary>
        /// The exe and every assembly in its folder; a file that is no .NET assembly is skipped.
        /// </summary>
        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            var exe = typeof(AppBootstrapper).Assembly;
            var assemblies = new List<Assembly> { exe };
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                try
                {
                    assemblies.Add(Assembly.LoadFrom(file));
                }
                catch (BadImageFormatException)
                {
                }
            }
            return assemblies;
        }

        /// <summary>
        /// The event aggregator and the window manager are exported here; nobody else exports them.
        /// </summary>
        protected override void Configure()
        {
            m_container = new CompositionContainer(
                new AggregateCatalog(AssemblySource.Instance.Select(x => new TypeCatalog(ReadableTypes(x)))));

            var batch = new CompositionBatch();
            batch.AddExportedValue<IWindowManager>(new WindowManager());
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            m_container.Compose(batch);

            LogManager.GetLog = type => new Logger(type);
        }

        /// <summary>
        /// The types MEF can read; a type whose members need an assembly that is not there is left
        /// out, as MEF leaves out a part whose imports cannot be met.
        /// </summary>
        private static IEnumerable<Type> ReadableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(x => x != null).ToArray();
            }
            return types.Where(x =>
            {
                try
                {
                    // Reading a part's exports and imports reflects over its members.
                    foreach (var part in new TypeCatalog(x).Parts)
                        part.ExportDefinitions.Concat<object>(part.ImportDefinitions).ToList();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }).ToList();
        }

        /// <summary>
        /// A non-empty key is the contract name (the factories ask by a type's full name).
        /// </summary>
        protected override object GetInstance(Type serviceType, string key)
        {
            string contract = string.IsNullOrEmpty(key) ? AttributedModelServices.GetContractName(serviceType) : key;
            var exports = m_container.GetExportedValues<object>(contract);

            if (exports.Any())
                return exports.First();

            throw new Exception(string.Format("Could not locate any instances of contract {0}.", contract));
        }

        protected override IEnumerable<object> GetAllInstances(Type serviceType)
        {
            return m_container.GetExportedValues<object>(AttributedModelServices.GetContractName(serviceType));
        }

        protected override void BuildUp(object instance)
        {
            m_container.SatisfyImportsOnce(instance);
        }
    }
}
