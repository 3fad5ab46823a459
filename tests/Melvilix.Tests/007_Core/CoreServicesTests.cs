/*
 * Tests the core services: privilege change events, the Root login page's hash loading, the
 * DataProvider catalog, firmware ranges, the UI, preset and device factories, module composition
 * and generic groups. The factories are reached only by publishing request objects on an
 * EventAggregator. Their answers come back through callbacks stored in the request's parameters,
 * so each test builds a request, publishes it and checks what the callbacks captured. Several
 * tests replace IoC.GetInstance with a lambda and set the static User.Privilege, then put
 * Privileges.User back in finally blocks. Private and internal members are reached by reflection
 * by name, so renaming them in the core assembly breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using Core.Framework.Services.Preset;
using Core.Framework.Services.UI;
using Core.Modules.Factory;
using Core.Modules.UserPrivileges;
using Xunit;

namespace Melvilix.Tests.Core
{
    // These tests set Caliburn.Micro's static IoC and the static User privilege.
    [Collection("Caliburn.Micro IoC")]
    public class CoreServicesTests
    {
        /// <summary>
        /// The core assembly, through which internal types such as Core.Properties.Settings and
        /// PresetManagerFactory are found by full name.
        /// </summary>
        static readonly Assembly CoreAssembly = typeof(DataProvider).Assembly;

        // The aggregator User publishes on: User reads IoC once, on first use.
        static IEventAggregator UserAggregator()
        {
            // Returns User's cached aggregator, not shared. After the first call in a process, the
            // aggregator made by a later call is never seen by User, because User has already
            // cached the first one it got from IoC.
            var shared = new EventAggregator();
            // Any other service resolves to null, so only the aggregator lookup can succeed while
            // this lambda is installed.
            IoC.GetInstance = (service, key) => service == typeof(IEventAggregator) ? shared : null;
            return (IEventAggregator)typeof(User).GetField("m_eventAggregator", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        /// <summary>
        /// Keeps the Privileges payload of every UserPrivilagesChangeEvent it handles, in the order
        /// received.
        /// </summary>
        class PrivilegeListener : IHandle<UserPrivilagesChangeEvent>
        {
            public readonly List<UserPrivilegeChangedEventArgs> Changes = new List<UserPrivilegeChangedEventArgs>();
            public void Handle(UserPrivilagesChangeEvent message) { Changes.Add(message.Privileges); }
        }

        [Fact]
        public void RootPrivilegeChangeIsPublishedBothWays()
        {
            var events = UserAggregator();
            // Set before subscribing, so whatever this assignment publishes is not counted.
            User.Privilege = Privileges.User;
            var listener = new PrivilegeListener();
            events.Subscribe(listener);
            try
            {
                User.Privilege = Privileges.Root;
                // Assigning Root a second time must publish nothing, since only two changes are
                // expected: User to Root, then Root to User.
                User.Privilege = Privileges.Root;
                User.Privilege = Privileges.User;
            }
            finally { User.Privilege = Privileges.User; }

            // The reset in finally sets the value already held, and the count of two also shows
            // that it adds nothing.
            Assert.Equal(2, listener.Changes.Count);
            Assert.Equal(Privileges.User, listener.Changes[0].OldValue);
            Assert.Equal(Privileges.Root, listener.Changes[0].NewValue);
            Assert.Equal(Privileges.User, listener.Changes[1].NewValue);
        }

        // Builds the Root login page with its hash file URL pointed at pswUrl; waits for the download to end.
        static object LoginPage(string pswUrl)
        {
            var settingsType = CoreAssembly.GetType("Core.Properties.Settings");
            var settings = settingsType.GetProperty("Default").GetValue(null);
            // Writes PswUrl on the shared Settings.Default instance, so the new URL stays in place
            // for the rest of the process.
            settingsType.GetProperty("PswUrl").SetValue(settings, pswUrl);
            var pageType = CoreAssembly.GetType("Core.Modules.UserPrivileges.UserPrivilegesSettingViewModel");
            var context = SynchronizationContext.Current;
            // The page is built with no synchronization context set, and the caller's context is
            // restored in finally.
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                var page = Activator.CreateInstance(pageType);
                var hash = pageType.GetField("passwordTomatch", BindingFlags.NonPublic | BindingFlags.Instance);
                // Polls up to 200 times at 50 ms, about ten seconds, until passwordTomatch is set.
                // If it never is, the page is returned anyway and the assertions fail rather than
                // hang.
                for (int i = 0; i < 200 && hash.GetValue(page) == null; i++)
                    Thread.Sleep(50);
                return page;
            }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        /// <summary>
        /// Reads the private field that the login compares entered passwords against.
        /// </summary>
        static string Hash(object page) { return (string)page.GetType().GetField("passwordTomatch", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page); }

        /// <summary>
        /// Uses the page's own private GetMd5Hash with a new MD5 instance, so candidates are hashed
        /// exactly as the page hashes them. The instance is disposed after the call.
        /// </summary>
        static string Md5(object page, string password)
        {
            using (var md5 = MD5.Create())
                return (string)page.GetType().GetMethod("GetMd5Hash", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { md5, password });
        }

        [Fact]
        public void RootLoginTakesTheNewerHashFromTheConfiguredUrlAndMatchesOnlyItsPassword()
        {
            // A random temp file name keeps concurrent runs from sharing the hash file.
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // MD5 of the UTF-8 bytes of "secret", lower-case hex.
            File.WriteAllText(file, "<password date=\"2030-01-01T00:00:00\"><hash>5ebe2294ecd0e0f08eab7690d2a6ee69</hash></password>");

            // Uri.AbsoluteUri turns the local path into a file URL, so the page downloads from
            // disk.
            var page = LoginPage(new Uri(file).AbsoluteUri);

            // The loaded value must be the hash written in the file, not the one stored in
            // settings.
            Assert.Equal("5ebe2294ecd0e0f08eab7690d2a6ee69", Hash(page));
            Assert.Equal(Hash(page), Md5(page, "secret"));
            // A different password and an empty one must both fail to match.
            Assert.NotEqual(Hash(page), Md5(page, "wrong"));
            Assert.NotEqual(Hash(page), Md5(page, ""));
            File.Delete(file);
        }

        [Fact]
        public void RootLoginWithoutTheHashFileKeepsTheStoredHashAndCannotLogin()
        {
            // This URL points at a file that is never created, so the download has nothing to
            // read.
            var page = LoginPage(new Uri(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).AbsoluteUri);

            var settingsType = CoreAssembly.GetType("Core.Properties.Settings");
            // The hash stored in settings under AppHashPasw, which the page must keep when the
            // download fails.
            var stored = settingsType.GetProperty("AppHashPasw").GetValue(settingsType.GetProperty("Default").GetValue(null));
            Assert.Equal(stored, Hash(page));
            // CanLogin is read right after construction, with no password entered.
            Assert.False((bool)page.GetType().GetProperty("CanLogin").GetValue(page));
        }

        [Fact]
        public void DataProviderAnswersFromTheShippedCatalog()
        {
            // Called only so that User gets an aggregator from IoC before privileges change; the
            // returned aggregator is not used.
            UserAggregator();
            var provider = new DataProvider();
            User.Privilege = Privileges.User;
            try
            {
                // With no privilege argument, the list follows the current User.Privilege: six
                // entries in this order for User, and the next check shows that Root adds Factory.
                Assert.Equal(new[] { "Input", "Output", "Routing", "Presets", "Delay", "Configuration" }, provider.GetUIEntityInfoForDevice(3).Select(x => x.Name));
                User.Privilege = Privileges.Root;
                Assert.Contains("Factory", provider.GetUIEntityInfoForDevice(3).Select(x => x.Name));
            }
            finally { User.Privilege = Privileges.User; }

            // The overload taking an explicit privilege answers for Root whatever User.Privilege
            // holds.
            Assert.Equal(new[] { 31, 37 }, provider.GetUIEntityInfoForDevice(16, Privileges.Root).Select(x => x.Guid));
            Assert.Equal(new[] { "Concert Generic" }, provider.GetPresettableUIEntityInfoForDevice(12).Select(x => x.Name));
            Assert.Equal(Enumerable.Range(1, 10), provider.GetAddressForDeviceUI(8, "Input", 0));
            // Index 1 of device 8's Input yields an empty sequence rather than throwing.
            Assert.Empty(provider.GetAddressForDeviceUI(8, "Input", 1));
            Assert.Equal("MelviLix.UIs.RedLine", provider.GetAssemblyForDeviceUI(8, 12));
            Assert.Equal("MelviLix.Devices.RedLineV2", provider.GetGroupAssemblyFromDeviceType(16));
            // An unknown device type throws here but yields an empty list from
            // GetUIEntityInfoForDevice below.
            Assert.ThrowsAny<ArgumentException>(() => provider.GetGroupAssemblyFromDeviceType(99));
            Assert.Empty(provider.GetUIEntityInfoForDevice(99));
        }

        [Fact]
        public void FirmwareRangeContainsBothEnds()
        {
            var range = new FirmwareVersionRange(new Version(1, 0), new Version(2, 0));
            Assert.True(range.IsContained(new Version(1, 0)));
            Assert.True(range.IsContained(new Version(2, 0)));
            // Both ends are inclusive, and 2.0.1 lies outside because Version compares the build
            // component after major and minor.
            Assert.False(range.IsContained(new Version(2, 0, 1)));
            Assert.False(range.IsContained(new Version(0, 9)));
            // CanBeUsedAsDefault is false unless the third constructor argument is true.
            Assert.False(range.CanBeUsedAsDefault);
            Assert.True(new FirmwareVersionRange(new Version(0, 0), new Version(1, 0), true).CanBeUsedAsDefault);
        }

        /// <summary>
        /// UIGuid returns 12, the same value as the key its plugin registers it under.
        /// </summary>
        class Screen12 : IManagedUI
        {
            public uint UIGuid { get { return 12; } }
            public object GetManageableViewModel() { return null; }
            public bool SetManageableViewModel(object model) { return true; }
        }

        class Screens : UIPluginBase
        {
            /// <summary>
            /// The key is a boxed int, the form in which UIFactory looks screens up.
            /// </summary>
            public override void Initialize() { m_ExportedUI.Add(12, typeof(Screen12)); }
        }

        [Fact]
        public void UIFactoryBuildsTheScreenWhosePluginExportsTheEntryGuid()
        {
            var screen = new Screen12();
            var events = new EventAggregator();
            var factory = new UIFactory(events, null, new IUIPlugin[] { new Screens() });

            IManagedUI built = null;
            IUIEntityInfo failed = null;
            // Builds a FactorizeUI request whose success and error callbacks write into the locals
            // above.
            Func<int, UIFactoryRequest> request = guid =>
            {
                var r = new UIFactoryRequest { Command = UIFactoryAvailableCommand.FactorizeUI };
                r.Parameters.Add(UIFactoryAvailableParameters.UIEntityInfo, new UIEntityInfo("Input", guid, false));
                r.Parameters.Add(UIFactoryAvailableParameters.FactorizedCallback, new Action<IManagedUI>(x => built = x));
                r.Parameters.Add(UIFactoryAvailableParameters.ErrorCallback, new Action<IUIEntityInfo>(x => failed = x));
                return r;
            };
            // The screen is resolved by key, the full name of its type, and every other lookup
            // gets null.
            IoC.GetInstance = (service, key) => key == typeof(Screen12).FullName ? screen : null;
            // No plugin exports guid 13, so nothing is built.
            events.Publish(request(13));
            Assert.Null(built);
            events.Publish(request(12));
            Assert.Same(screen, built);

            // When resolution throws, the factory must report the entity through ErrorCallback
            // rather than let the exception leave Publish.
            IoC.GetInstance = (service, key) => { throw new InvalidOperationException("not exported"); };
            events.Publish(request(12));
            Assert.Equal(12, failed.Guid);
            // Caliburn.Micro's EventAggregator holds handlers by weak reference, so the factory
            // must stay reachable until every request has been published.
            GC.KeepAlive(factory);
        }

        /// <summary>
        /// Acts as its own PresetInfo and supports device types 12 and 13.
        /// </summary>
        class Presets : IPresetManager, IPresetManagerInfo
        {
            public IPresetManagerInfo PresetInfo { get { return this; } }
            public IList<int> SupportedDevices { get { return new[] { 12, 13 }; } }
            public string DefaultExtension { get { return "kpr"; } }
            public string PresetName { get { return "Concert"; } }
            public int Type { get { return 1; } }
            public Task Import(string filepath, IDevice dev, bool showOption) { return Task.FromResult(0); }
            public Task Export(string filepath, IDevice dev, bool showOption) { return Task.FromResult(0); }
        }

        [Fact]
        public void PresetManagerFactoryAnswersWithTheManagerSupportingTheDeviceType()
        {
            var events = new EventAggregator();
            var factoryType = CoreAssembly.GetType("Core.Modules.Factory.PresetManagerFactory");
            // The factory type is internal, so it is created by reflection with null as the first
            // constructor argument and the aggregator as the second.
            var factory = Activator.CreateInstance(factoryType, new object[] { null, events });
            var presets = new Presets();
            // Replaces the private presetManagers list, so the lookup sees only this manager.
            factoryType.GetField("presetManagers", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(factory, new List<IPresetManager> { presets });

            IPresetManager found = null;
            Action<int> ask = type =>
            {
                var request = new PresetFactoryRequest { Command = PresetFactoryAvailableCommand.GetPresetManagerCommand };
                request.Parameters.Add(PresetFactoryAvailableParameters.Type, type);
                request.Parameters.Add(PresetFactoryAvailableParameters.FactorizedCallback, new Action<IPresetManager>(x => found = x));
                events.Publish(request);
            };
            // Type 4 is not in SupportedDevices, so the callback is not invoked.
            ask(4);
            Assert.Null(found);
            ask(13);
            Assert.Same(presets, found);
            GC.KeepAlive(factory);
        }

        class ComposedScreens : UIPluginBase
        {
            /// <summary>
            /// Counts Initialize calls so the test can check that composition initializes the
            /// plugin only once.
            /// </summary>
            public int Initialized;
            public override void Initialize() { Initialized++; }
        }

        class ComposedModels : DevicePluginBase
        {
            public int Initialized;
            public override void Initialize() { Initialized++; }
        }

        [Fact]
        public void CoreModuleComposesTheFactoriesWhichInitializeThePluginsOnce()
        {
            // A TypeCatalog of just these four parts keeps the container from taking parts from
            // any other assembly.
            var catalog = new TypeCatalog(typeof(DataProvider), typeof(UIFactory), typeof(DeviceFactory),
                CoreAssembly.GetType("Core.Modules.Factory.PresetManagerFactory"));
            var container = new CompositionContainer(catalog);
            var screens = new ComposedScreens();
            var models = new ComposedModels();
            var batch = new CompositionBatch();
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue<IUIPlugin>(screens);
            batch.AddExportedValue<IDevicePlugin>(models);
            container.Compose(batch);
            // Resolves by key when one is given, else by the service's contract name; First throws
            // when nothing is exported under it.
            IoC.GetInstance = (service, key) => container.GetExportedValues<object>(key ?? AttributedModelServices.GetContractName(service)).First();

            new global::Core.Modules.Module().Initialize();
            // The module is initialized a second time, and each plugin must still be initialized
            // only once.
            new global::Core.Modules.Module().Initialize();

            Assert.Equal(1, screens.Initialized);
            Assert.Equal(1, models.Initialized);
        }

        /// <summary>
        /// A connection that does nothing; RequestInvoker always returns null.
        /// </summary>
        class Link : ConnectionBase
        {
            public override void Connect() { }
            public override void Disconnect() { }
            public override void Discovery() { }
            public override void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback) { }
            public override TResponce RequestInvoker<TRequest, TResponce>(TRequest request) { return null; }
        }

        [Fact]
        public void DeviceFactoryRefusesARequestWithoutConnectionOrType()
        {
            var events = new EventAggregator();
            // No device plugins, so every request is refused before any model could be chosen.
            var factory = new DeviceFactory(events, null, new IDevicePlugin[0]);

            var refused = new List<int>();
            Action<object, int> ask = (connection, type) =>
            {
                var request = new DeviceFactoryRequest { Command = DeviceFactoryAvailableCommand.FactorizeDevice };
                request.Parameters.Add(DeviceFactoryAvailableParameters.Connection, connection);
                request.Parameters.Add(DeviceFactoryAvailableParameters.Type, type);
                request.Parameters.Add(DeviceFactoryAvailableParameters.Name, "KH5");
                request.Parameters.Add(DeviceFactoryAvailableParameters.ID, 7);
                request.Parameters.Add(DeviceFactoryAvailableParameters.SerialNumber, "");
                request.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback, new Action<object>(x => { }));
                // The error callback receives the request's ID, 7 here, once for each refused
                // request.
                request.Parameters.Add(DeviceFactoryAvailableParameters.ErrorCallback, new Action<int>(refused.Add));
                events.Publish(request);
            };
            ask(null, 12);
            // A real connection paired with DeviceType.Unknown is refused just like a missing
            // connection.
            ask(new Link(), (int)DeviceType.Unknown);
            Assert.Equal(new[] { 7, 7 }, refused);
            GC.KeepAlive(factory);
        }

        class Group : GenericGroupViewModel<string>
        {
            public override List<GroupMode> AvailableModes { get; set; }
            public override string Name { get { return "Group"; } }
            /// <summary>
            /// Only values starting with "KH" are accepted, so "PELRITO" is refused below.
            /// </summary>
            public override bool CanAdd(string value) { return value.StartsWith("KH"); }
            public override void InitializeWhitSchema(Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode) { }
        }

        [Fact]
        public void GroupStoresWhatItAcceptsOnce()
        {
            var group = new Group();
            Assert.True(group.TryAdd("KH5"));
            // Adding an equal value again returns false and leaves the count at one.
            Assert.False(group.TryAdd("KH5"));
            Assert.False(group.TryAdd("PELRITO"));
            Assert.Equal(1, group.Count);
            Assert.Equal("KH5", group[0]);
            group.Remove("KH5");
            Assert.Equal(0, group.Count);

            // Removing by index through the group interface is reported like Remove.
            Assert.True(group.TryAdd("KH3"));
            var removed = new List<object>();
            // Records the first old item of each Remove notification; other actions are ignored.
            group.CollectionChanged += (s, e) => { if (e.Action == NotifyCollectionChangedAction.Remove) removed.Add(e.OldItems[0]); };
            ((IEntityGroup)group).RemoveAt(0);
            Assert.Equal(new object[] { "KH3" }, removed);
            Assert.Equal(0, group.Count);
        }
    }
}
