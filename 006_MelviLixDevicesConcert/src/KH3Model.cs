/*
 * Defines the KH3 model, a MEF part exported as IDevice and as KH3Model with non-shared creation.
 * On construction it takes identity values, a Ready substate under the Demo link state, a firmware
 * version from the default preset, and a serial.
 */
using System;
using Core.Framework.Services.Device;
using System.ComponentModel.Composition;
using MelviLix.Protocols.Zalsara;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using Core.Framework.Utility;

namespace MelviLix.Devices.Concert
{
    [Export(typeof(IDevice))]
    [Export(typeof(KH3Model))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class KH3Model : ConcertBaseModel
    {
        /// <summary>
        /// ConcertPresetManagerDescriptor includes this code among its supported device types.
        /// </summary>
        internal const int DeviceType = 14;

        public KH3Model()
        {
            Name = Model = "KH3";
            Type = DeviceType;
            Family = "Concert";

            Status = new DeviceStatus() { State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false };
            ConnectionType = "Demo";
            // The lookup key is Type, which the line above has just assigned.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            // Each instance gets a serial made of "K031" plus the result of
            // Utilits.RandomString(7).
            SerialNumber = "K031" + Utilits.RandomString(7);
        }
    }
}
