using Core.Framework.Plugins;
using MelviLix.Devices.BlueLine.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace MelviLix.Devices.BlueLine
{
    [Export(typeof(Core.Framework.Plugins.IDevicePlugin))]
    public class Plugin : DevicePluginBase
    {
        public Plugin() { }

        /// <summary>
        /// The keys in both tables tie each model to its view model by the same device type
        /// number.
        /// </summary>
        public override void Initialize()
        {
            // -------- exported model --------
            m_ExportedModels.Add(4, typeof(Piccolo));
            m_ExportedModels.Add(Kb1Device.DeviceType, typeof(Kb1Device));
            m_ExportedModels.Add(Kb1RDevice.DeviceType, typeof(Kb1RDevice));
            m_ExportedModels.Add(Krm33Device.DeviceType, typeof(Krm33Device));

            // -------- exported viewmodel --------
            var range34 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,6), canBeUsedAsDefault : true), typeof(KbViewModel) }
            };
            var range36 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,2), canBeUsedAsDefault : true), typeof(KbViewModel) }
            };
            var range8 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(2,4), canBeUsedAsDefault : true), typeof(KbViewModel) }
            };
            var range53 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,0), canBeUsedAsDefault : true), typeof(KbViewModel) }
            };

            // Each range maps KbViewModel and may be used as default; the upper bounds follow
            // the models' firmware (Piccolo 2.3, KB1 1.6, KB1R 1.0, KRM33 1.0).
            m_ExportedViewModels.Add(4, range8);
            m_ExportedViewModels.Add(Kb1Device.DeviceType, range34);
            m_ExportedViewModels.Add(Kb1RDevice.DeviceType, range36);
            m_ExportedViewModels.Add(Krm33Device.DeviceType, range53);
        }
    }
}
