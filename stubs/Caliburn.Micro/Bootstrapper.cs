// Stand-in for Caliburn.Micro 1.x: Bootstrapper and Bootstrapper<TRootModel> (configures IoC and, with an Application, shows the root view at startup).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>
    /// Created with useApplication = true (the default, e.g. as an App.xaml resource) it hooks the current
    /// Application's Startup and binds Execute to the UI dispatcher. With useApplication = false it touches
    /// no WPF type, so its composition (SelectAssemblies, Configure, IoC) can run in a test without WPF.
    /// No member signature holds a WPF type, so subclasses load where WPF is missing.
    /// </summary>
    public class Bootstrapper
    {
        private readonly bool m_useApplication;
        private bool m_started;

        public Bootstrapper(bool useApplication = true)
        {
            m_useApplication = useApplication;
            Start();
        }

        /// <summary>Runs the configuration once: application hooks (when used), AssemblySource, Configure, then IoC.</summary>
        protected void Start()
        {
            if (m_started) return;
            m_started = true;
            if (m_useApplication)
                ApplicationHooks.Attach(this);
            foreach (var assembly in SelectAssemblies())
                if (!AssemblySource.Instance.Contains(assembly))
                    AssemblySource.Instance.Add(assembly);
            Configure();
            IoC.GetInstance = GetInstance;
            IoC.GetAllInstances = GetAllInstances;
            IoC.BuildUp = BuildUp;
        }

        /// <summary>The assemblies searched for views (and, by subclasses, for parts). Default: the subclass's assembly.</summary>
        protected virtual IEnumerable<Assembly> SelectAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        protected virtual void Configure() { }

        protected virtual object GetInstance(Type service, string key)
        {
            return Activator.CreateInstance(service);
        }

        protected virtual IEnumerable<object> GetAllInstances(Type service)
        {
            return new[] { Activator.CreateInstance(service) };
        }

        protected virtual void BuildUp(object instance) { }

        /// <summary>Runs on Application.Startup (e is the StartupEventArgs).</summary>
        protected virtual void OnStartup(object sender, EventArgs e) { }

        /// <summary>Shows the model of the given type, taken from IoC, as a window through the IWindowManager from IoC.</summary>
        protected void DisplayRootViewFor(Type viewModelType)
        {
            IoC.Get<IWindowManager>().ShowWindow(IoC.GetInstance(viewModelType, null));
        }

        internal void RaiseStartup(object sender, EventArgs e) { OnStartup(sender, e); }
    }

    public class Bootstrapper<TRootModel> : Bootstrapper
    {
        public Bootstrapper(bool useApplication = true) : base(useApplication) { }

        protected override void OnStartup(object sender, EventArgs e)
        {
            DisplayRootViewFor(typeof(TRootModel));
        }
    }

    // Kept apart so that the Application type is touched only when an Application is used.
    internal static class ApplicationHooks
    {
        internal static void Attach(Bootstrapper bootstrapper)
        {
            Execute.InitializeWithDispatcher();
            var application = System.Windows.Application.Current;
            if (application == null) return;
            application.Startup += bootstrapper.RaiseStartup;
        }
    }
}
