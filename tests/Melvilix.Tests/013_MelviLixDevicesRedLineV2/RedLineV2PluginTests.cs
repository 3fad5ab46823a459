/*
 * Checks what the RedLineV2 device and UI plug-ins export after Initialize. For each device type
 * that means a model, a group and a firmware-ranged view model. It also checks one preset-manager
 * descriptor per type and the screens keyed by guid. Finally it checks that each default preset
 * resource loads and marshals to a binary image. Load is the shared helper that finds a type's
 * single default-preset resource and reads it through PresetProvider.
 */
using System;
using System.Linq;
using Core.Framework.Plugins;
using Core.Framework.Services.Preset;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.RedLineV2;
using Xunit;

namespace Melvilix.Tests.RedLineV2
{
    public class RedLineV2PluginTests
    {
        /// <summary>
        /// Each row gives the highest firmware the range holds as major.minor; for example, the
        /// range for type 3 holds 1.74547 but not 1.74548.
        /// </summary>
        [Theory]
        [InlineData(3, "PELRITO21Model", "PELRITOViewModel", "PELRITOGroupViewModel", 1, 74547, false)]
        [InlineData(16, "PELRITO21MKIModel", "KMTMKIViewModel", "KMTMKIGroupViewModel", 1, 13, true)]
        public void PluginMapsEveryTypeToItsModelViewModelAndGroup(int type, string model, string viewModel, string group, int major, int minor, bool usableAsDefault)
        {
            var plugin = new Plugin();
            // The exported dictionaries are read only after Initialize.
            plugin.Initialize();

            Assert.Equal(model, plugin.ExportedModels[type].Name);
            Assert.Equal(group, plugin.ExportedGroups[type].Name);
            // Each type must have exactly one firmware range.
            var range = Assert.Single(plugin.ExportedViewModels[type]);
            Assert.Equal(viewModel, range.Value.Name);
            Assert.True(range.Key.IsContained(new Version(major, minor)));
            Assert.False(range.Key.IsContained(new Version(major, minor + 1)));
            // Outside the PELRITO range DeviceFactory falls to UnsupportedDeviceViewModel; the MKI range is the default.
            Assert.Equal(usableAsDefault, range.Key.CanBeUsedAsDefault);
        }

        [Fact]
        public void EveryRegisteredTypeHasOnePresetManager()
        {
            // Activator is called with nonPublic set to true, so descriptors with a non-public
            // constructor are created too. Each model key must be listed by exactly one
            // descriptor.
            var plugin = new Plugin();
            plugin.Initialize();
            // The managers' descriptors (the managers hold a model field, which does not load under Mono).
            var descriptors = new[] { "PELRITOPresetManagerInfo", "KMTMKIPresetManagerDescriptor" }
                .Select(x => (IPresetManagerInfo)Activator.CreateInstance(typeof(Plugin).Assembly.GetType("MelviLix.Devices.RedLineV2.Presets." + x), true));

            // PresetManagerFactory answers a type only through a manager that lists it.
            foreach (int type in plugin.ExportedModels.Keys)
                Assert.Single(descriptors, x => x.SupportedDevices.Contains(type));
        }

        [Fact]
        public void UIPluginKeysEveryScreenByItsBoxedIntGuid()
        {
            var plugin = new UIPlugin();
            plugin.Initialize();

            // The keys are boxed ints, so they are cast before sorting and comparing.
            var expected = new[] { 2, 3, 4, 5, 8, 9, 13, 33, 35, 36, 37, 38, 99 };
            Assert.Equal(expected, plugin.ExportedUI.Keys.Cast<int>().OrderBy(x => x));
            Assert.Equal("NKMTPresetsViewModel", plugin.ExportedUI[35].Name);
            Assert.Equal("PresetsViewModel", plugin.ExportedUI[8].Name);
        }

        [Theory]
        [InlineData(3, 1, 74547, new[] { 2, 3, 4, 5, 8, 9, 13 })]
        public void PelritoDefaultPresetLoadsAndMarshals(int type, int major, int minor, int[] guids)
        {
            // Loaded up to firmware 1.74547, the top of the PELRITO range above.
            var preset = Load<Brd28KPresetInfo>(type, new Version(major, minor));
            // The preset must list its screens in exactly this order.
            Assert.Equal(guids, preset.Uis.Select(x => x.Guid));
            Assert.NotNull(DevicePresetMarshaller.FromPresetInfoToBinary(preset, typeof(Plugin).Assembly));
        }

        [Theory]
        [InlineData(16)]
        public void MkiDefaultPresetLoadsWithOutputConfigurationsAndMarshals(int type)
        {
            // The MKI preset type also carries output configurations, and this default has four of
            // them.
            var preset = Load<Brd28KConfigurablePresetInfo>(type, new Version(1, 13));
            // UIFactory opens each listed screen by its guid: 001's Input, Output, Factory and 013's own.
            var screens = new UIPluginBase[] { new UIPlugin(), new MelviLix.Devices.BRD28K.UIPlugin() };
            // Both UI plug-ins are initialised so their screen tables can be searched together.
            foreach (var x in screens) x.Initialize();
            // Each guid the preset lists must be found in at least one of the two plug-ins.
            Assert.All(preset.Uis, ui => Assert.Contains(screens, x => x.ExportedUI.ContainsKey(ui.Guid)));
            Assert.Equal(4, preset.Configurations.Count);
            Assert.NotNull(DevicePresetMarshaller.FromPresetInfoToBinary(preset, typeof(Plugin).Assembly));
        }

        static T Load<T>(int type, Version fw) where T : Brd28KPresetInfo
        {
            var assembly = typeof(Plugin).Assembly;
            // One resource per type, named for 0.0 to the firmware the model reads from it.
            var name = Assert.Single(assembly.GetManifestResourceNames(), x => x.StartsWith("MelviLix.Devices.RedLineV2.Presets.Default." + type + "_"));
            // The name prefix ends in an underscore, so type 3 does not also match a resource for
            // type 36. new Version() is 0.0, so the range runs from 0.0 to fw.
            var preset = PresetProvider.GetDefaultPreset<T>(type, new FirmwareVersionRange(new Version(), fw), assembly);
            Assert.NotNull(preset);
            // The resource name must be the prefix, then 0.0, then the firmware version the preset
            // itself records.
            Assert.Equal("MelviLix.Devices.RedLineV2.Presets.Default." + type + "_0.0_" + preset.FwVersion, name);
            Assert.Equal(type, preset.DeviceType);
            return preset;
        }
    }
}
