using System;
using System.ComponentModel.Composition;
using System.Linq;
using Core.Framework.Plugins;
using Xunit;

namespace Melvilix.Tests.RedLine
{
    public class UIPluginScreensTests
    {
        [Fact]
        public void EveryScreenThePluginsListIsANewInstanceForEachRequest()
        {
            // UIFactory takes each screen from the composition by its type: a shared part would hand
            // every device, and every reopening, the same screen.
            var plugins = new UIPluginBase[] { new MelviLix.Devices.BRD28K.UIPlugin(), new MelviLix.UIs.RedLine.UIPlugin(),
                                               new MelviLix.Devices.Concert.UIPlugin(), new MelviLix.Devices.RedLineV2.UIPlugin() };
            var screens = plugins.SelectMany(p => { p.Initialize(); return p.ExportedUI.Values; }).ToArray();

            Assert.Contains(screens, t => t.FullName == "MelviLix.UIs.RedLine.Krm33.ViewModels.InputViewModel");
            Assert.Empty(screens.Where(t => ((PartCreationPolicyAttribute)Attribute.GetCustomAttribute(t, typeof(PartCreationPolicyAttribute)))?.CreationPolicy != CreationPolicy.NonShared)
                                .Select(t => t.FullName));
        }
    }
}
