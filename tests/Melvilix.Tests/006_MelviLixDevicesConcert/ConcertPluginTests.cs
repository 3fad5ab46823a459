using System;
using System.Linq;
using Core.Framework.Plugins;
using Core.Framework.Services.Preset;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Devices.Concert;
using Xunit;

namespace Melvilix.Tests.Concert
{
    public class ConcertPluginTests
    {
        // Models, view models and screens do not load under Mono (WPF members); their names are compared.
        [Theory]
        [InlineData(12, "KH5Model")]
        public void DevicePluginMapsTypeToModelAndFirmwareToKHViewModel(int type, string model)
        {
            var plugin = new DevicePlugin();
            plugin.Initialize();

            Assert.Equal(model, plugin.ExportedModels[type].Name);
            Assert.Equal("KHGroupViewModel", plugin.ExportedGroups[type].Name);
            // DeviceFactory takes the range holding the firmware, else the range usable as default.
            var range = Assert.Single(plugin.ExportedViewModels[type]);
            Assert.Equal("KHViewModel", range.Value.Name);
            Assert.True(range.Key.IsContained(new Version(1, 50)));
            Assert.False(range.Key.IsContained(new Version(1, 88)));
            Assert.True(range.Key.CanBeUsedAsDefault);
            // PresetManagerFactory hands the .khp manager to the types its descriptor lists.
            var presets = (IPresetManagerInfo)Activator.CreateInstance(typeof(DevicePlugin).Assembly.GetType("MelviLix.Devices.Concert.Presets.ConcertPresetManagerDescriptor"), true);
            Assert.Contains(type, presets.SupportedDevices);
        }

        [Fact]
        public void UIPluginKeysScreensByTheirBoxedIntGuid()
        {
            var plugin = new UIPlugin();
            plugin.Initialize();

            Assert.Equal("GenericManagingViewModel", plugin.ExportedUI[27].Name);
            Assert.Equal("GeneralViewModel", plugin.ExportedUI[39].Name);
        }

        [Theory]
        [InlineData(12)]
        public void DefaultPresetLoadsAndMarshalsForTheModelFirmware(int type)
        {
            var assembly = typeof(DevicePlugin).Assembly;
            // The type lookup needs exactly one resource per type; the model lookup needs 0.0 to FirmVersion.
            var name = Assert.Single(assembly.GetManifestResourceNames(), x => x.StartsWith("MelviLix.Devices.Concert.Presets.Default." + type + "_"));

            // Brd28KPresetInfo: the FIR part needs 012's FIRFilter, whose interface carries WPF event args.
            var preset = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(type,
                new FirmwareVersionRange(new Version(), new Version(1, 87)), assembly);

            Assert.NotNull(preset);
            Assert.Equal("MelviLix.Devices.Concert.Presets.Default." + type + "_0.0_" + preset.FwVersion, name);
            Assert.Equal(type, preset.DeviceType);
            Assert.Equal(new[] { 27, 39 }, preset.Uis.Select(x => x.Guid));
            // Every parameter the view model reads has a type, so the 6144-byte image builds.
            Assert.Equal(6144, DevicePresetMarshaller.FromPresetInfoToBinary(preset, assembly).Length);
        }
    }
}
