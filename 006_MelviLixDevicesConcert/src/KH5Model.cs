/*
 * Builds a KH5 Concert device that starts out as a demo unit, ready and not busy, rather than as a
 * connected one.
 */
using System;
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using Core.Framework.Services.Device;
using Core.Framework.Utility;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.Concert
{
    /// <summary>
    /// NonShared gives each import a new instance, and so each one gets its own random serial
    /// number.
    /// </summary>
    [Export(typeof(IDevice)), PartCreationPolicy(CreationPolicy.NonShared), Export(typeof(KH5Model))]
    public class KH5Model : ConcertBaseModel
    {
        internal const int DeviceType = 12;

        public KH5Model()
        {
            Name = Model="KH5";
            Type = DeviceType;
            Family = "Concert";
            Status = new DeviceStatus { State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false };
            ConnectionType = "Demo";
            // The preset lookup reads Type, so it must come after the assignment above.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            SerialNumber = "K031" + Utilits.RandomString(7);

        }

    }
}
