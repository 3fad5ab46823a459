using System;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Core.Framework.Plugins;
using Xunit;

namespace Melvilix.Tests.Shell
{
    public class ShellStartTests
    {
        // Runs the start in its own AppDomain, on shadow copies: it sets Caliburn.Micro's statics, and Mono keeps the
        // classes that failed to load (those with WPF types) failed for every later use of the same files.
        public class StartProbe : MarshalByRefObject
        {
            public string[] Compose()
            {
                new AppBootstrapper(false);
                var aggregator = IoC.Get<IEventAggregator>();
                string unknown;
                try { IoC.Get<object>("No.Such.Contract"); unknown = "found"; }
                catch (Exception) { unknown = "refused"; }
                return new[]
                {
                    aggregator.GetType().Name + (ReferenceEquals(aggregator, IoC.Get<IEventAggregator>()) ? " shared" : ""),
                    IoC.Get<IWindowManager>().GetType().Name,
                    // A key is the contract name: the factories ask for exports by a type's full name.
                    IoC.Get<object>("Core.Modules.Factory.PresetManagerFactory").GetType().Name,
                    unknown,
                    // The plug-ins beside the exe, composed for DeviceFactory, UIFactory and the palette (the
                    // factories themselves run the plug-ins' Initialize, which needs WPF types under Mono).
                    string.Join(",", IoC.GetAll<IDevicePlugin>().Select(x => x.GetType().Assembly.GetName().Name).OrderBy(x => x)),
                    string.Join(",", IoC.GetAll<IUIPlugin>().Select(x => x.GetType().Assembly.GetName().Name).OrderBy(x => x)),
                    LogManager.GetLog(typeof(StartProbe)).GetType().Name,
                };
            }
        }

        [Fact]
        public void BootstrapperComposesTheExeAndThePluginsBesideIt()
        {
            var cache = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var domain = AppDomain.CreateDomain("start", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ApplicationName = "start", ShadowCopyFiles = "true", CachePath = cache });
            try
            {
                var probe = (StartProbe)domain.CreateInstanceAndUnwrap(typeof(StartProbe).Assembly.FullName, typeof(StartProbe).FullName);
                Assert.Equal(new[]
                {
                    "EventAggregator shared",
                    "WindowManager",
                    "PresetManagerFactory",
                    "refused",
                    "MelviLix.Devices.BlueLine,MelviLix.Devices.Concert,MelviLix.Devices.RedLineV2",
                    "MelviLix.Devices.BRD28K,MelviLix.Devices.Concert,MelviLix.Devices.RedLineV2,MelviLix.UIs.RedLine",
                    "Logger",
                }, probe.Compose());
            }
            finally
            {
                AppDomain.Unload(domain);
                Directory.Delete(cache, true);
            }
        }
    }
}
