using System;
using System.Configuration;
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

        [Fact]
        public void ProgramsConfigCarriesTheAddressSettingsWithTheirDefaults()
        {
            var config = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "K-framework.exe.config") }, ConfigurationUserLevel.None);
            var read = config.GetSectionGroup("userSettings").Sections.Cast<ClientSettingsSection>()
                .SelectMany(section => section.Settings.Cast<SettingElement>().Select(setting => new
                {
                    Name = section.SectionInformation.Name + "." + setting.Name,
                    Value = setting.Value.ValueXml.InnerText,
                    // The settings class of the section's name, in the assembly beside the tests that holds it.
                    Default = new[] { "Core", "K-framework", "MelviLix.Protocols.Zalsara" }.Select(a => Type.GetType(section.SectionInformation.Name + ", " + a)).Single(t => t != null)
                        .GetProperty(setting.Name).GetCustomAttributes(typeof(DefaultSettingValueAttribute), false).Cast<DefaultSettingValueAttribute>().Single().Value,
                })).ToArray();

            Assert.Equal(new[] { "Core.Properties.Settings.PswUrl", "Melvilix.Properties.Settings.UpdateUrl", "MelviLix.Protocols.Zalsara.Properties.Settings.PortName", "MelviLix.Protocols.Zalsara.Properties.Settings.BaudRate" },
                         read.Select(x => x.Name));
            Assert.All(read, x => Assert.Equal(x.Default, x.Value));
        }
    }
}
