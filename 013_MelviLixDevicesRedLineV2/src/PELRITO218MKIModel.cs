/*
 * Defines the PELRITO218MKI model of the portable MKI family. It is exported through MEF as its
 * own type and as IDevice, with a new instance per import. It starts in demo state, and its
 * firmware version is read from the default preset for device type 20.
 */
using Core.Framework.Services.Device;
namespace MelviLix.Devices.RedLineV2 {
    using global::Core.Framework;
    using global::Core.Framework.Services.Device;
    using System;
    using System.ComponentModel.Composition;
    using Audio.Components;
    using BRD28K;
    using BRD28K.Presets;
    using global::Core.Framework.Utility;
    using ViewModels;



    [Export(typeof(PELRITO218MKIModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    internal class PELRITO218MKIModel : KMTMKIBaseModel
    {
        /// <summary>
        /// Device type 20 keys the default-preset lookups by type here and in the base class's demo
        /// initialize.
        /// </summary>
        internal const int DeviceType = 20;

        public PELRITO218MKIModel() {
            Name = Model = "PELRITO218MKI";
            Type = DeviceType;
            Family = ModelFamily;

            // Starts in Demo, so Initialize builds the demo device from the preset.
            Status = new DeviceStatus {
                State = DeviceLinkState.Demo,
                SubState = DeviceState.Ready,
                IsBusy = false
            };


            // Type has to be set to 20 before this line, because the firmware lookup goes by type.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(Type).FwVersion;
            Status.State = DeviceLinkState.Demo;
            ConnectionType = "Demo";
            // The demo serial is a fixed prefix plus seven random characters from
            // Utilits.RandomString, so it varies between instances.
            SerialNumber = "K056" + Utilits.RandomString(7);
            Amp = new Amplifier(4, 2000, "Powersoft 3004 PFC2");
        }
    }
}
