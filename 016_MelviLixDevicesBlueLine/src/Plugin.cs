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
        /// Keys 4 in both tables tie the Piccolo model to its view model by the same device type
        /// number.
        /// </summary>
        public override void Initialize()
        {
            // -------- exported model --------
            m_ExportedModels.Add(4, typeof(Piccolo));

            // -------- exported viewmodel --------
            var range34 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,6), autoconvert : true), typeof(KbViewModel) }
            };
            // range34, range36 and range53 are built but never registered; only range8 is added
            // below.
            var range36 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,2), autoconvert : true), typeof(KbViewModel) }
            };
            var range8 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(2,4), autoconvert : true), typeof(KbViewModel) }
            };
            var range53 = new Dictionary<FirmwareVersionRange, Type>() {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,0), autoconvert : true), typeof(KbViewModel) }
            };

            // Firmware 0.0 up to 2.4 of device type 4 maps to KbViewModel, and autoconvert is
            // switched on for that range.
            m_ExportedViewModels.Add(4, range8);
        }
    }
}
