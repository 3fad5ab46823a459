/*
 * Defines the KS5 model for MEF as IDevice and KS5Model, creating a new instance per import. The
 * constructor sets the same demo defaults as the other Concert models, differing only in name and
 * type code.
 */
using System;
using Core.Framework.Services.Device;
using System.ComponentModel.Composition;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using Core.Framework.Utility;

namespace MelviLix.Devices.Concert
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(KS5Model))]
    [Export(typeof(IDevice))]
    public class KS5Model : ConcertBaseModel
    {
        /// <summary>
        /// GeneralViewModel checks for KS5Model and turns off both FIR options for it.
        /// </summary>
        internal const int DeviceType = 15;

        public KS5Model()
        {
            Name = Model = "KS5";
            Type = DeviceType;
            Family = "Concert";

            Status = new DeviceStatus() { State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false };
            ConnectionType = "Demo";
            // This relies on Type being set above, because the default preset is chosen by type
            // code.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            SerialNumber = "K031" + Utilits.RandomString(7);
        }
    }
}
