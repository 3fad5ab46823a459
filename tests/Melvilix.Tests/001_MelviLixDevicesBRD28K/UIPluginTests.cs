using System;
using System.Collections.Generic;
using System.Linq;
using MelviLix.Devices.BRD28K;
using Xunit;

namespace Melvilix.Tests.BRD28K
{
    public class UIPluginTests
    {
        [Fact]
        public void EachScreenIsKeyedByTheUIGuidItDeclares()
        {
            var plugin = new UIPlugin();
            plugin.Initialize();
            // UIFactory looks a screen up by the boxed int Guid of the device's UI entity; the ids
            // are those the screens' UIGuid properties return.
            var expected = new Dictionary<int, string> {
                { 0x1E, "Channels" }, { 0x1C, "Input" }, { 0x1D, "Output" }, { 0x1F, "Factory" },
                { 0x28, "Generic" }, { 41, "Configuration" }, { 42, "OutputConfiguration" }, { 43, "Presets" } };
            Assert.Equal(expected.OrderBy(x => x.Key).Select(x => "MelviLix.Devices.BRD28K.UI.ViewModels." + x.Value + "ViewModel"),
                plugin.ExportedUI.OrderBy(x => (int)x.Key).Select(x => x.Value.FullName));
            Assert.Equal(expected.Keys.OrderBy(x => x), plugin.ExportedUI.Keys.Cast<int>().OrderBy(x => x));
        }
    }
}
