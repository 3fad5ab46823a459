/*
 * Defines the KF12MTMKI model of the portable MKI family. It is exported through MEF as both its
 * own type and IDevice, and each import gets a new instance. The instance starts as a demo unit,
 * with firmware and other defaults taken from the default preset for its device type.
 */
using Core.Framework.Services.Device;
namespace MelviLix.Devices.RedLineV2
{
    using global::Core.Framework;
    using global::Core.Framework.Services.Device;
    using System;
    using System.ComponentModel.Composition;

using Audio.Components;
using BRD28K;
using BRD28K.Presets;
using global::Core.Framework.Utility;
using ViewModels;


    [Export(typeof(KF12MTMKIModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    internal class KF12MTMKIModel : KMTMKIBaseModel
    {
        /// <summary>
        /// Device type 18 keys the default-preset lookups by type, both in this constructor and in
        /// the base class's demo initialize.
        /// </summary>
        internal const int DeviceType = 18;

        public KF12MTMKIModel()
        {
            Name = Model = "KF12MTMKI";
            Type = DeviceType;
            Family = ModelFamily;

                        // Starts in Demo, so Initialize builds the demo device from the preset.
                        Status = new DeviceStatus
            {
                State = DeviceLinkState.Demo,
                SubState = DeviceState.Ready,
                IsBusy = false
                         };


                        // The firmware version comes from the default preset for type 18, so Type
                        // has to be assigned before this line.
                        FirmVersion = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(Type).FwVersion;
                        Status.State = DeviceLinkState.Demo; 
                        ConnectionType = "Demo";
                        // The demo serial is a fixed prefix plus seven random characters from
                        // Utilits.RandomString, so it varies between instances.
                        SerialNumber = "K056"+ Utilits.RandomString(7);
                        Amp = new Amplifier(4, 2000, "Powersoft 3004 PFC2");
        }
    }
}
