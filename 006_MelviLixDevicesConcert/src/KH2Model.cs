/*
 * Declares the KH2 model as a MEF part exported both as IDevice and as KH2Model, with a non-shared
 * policy so each import gets its own instance. The constructor names the model, sets its type code
 * and family, and starts it in the Demo link state with a generated serial.
 */
using System;
using Core.Framework.Services.Device;
using System.ComponentModel.Composition;
using Core.Framework.Utility;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;

namespace MelviLix.Devices.Concert
{
    [Export(typeof(IDevice))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(KH2Model))]
    public class KH2Model : ConcertBaseModel
    {
        /// <summary>
        /// The same type code appears in ConcertPresetManagerDescriptor's list of supported
        /// devices.
        /// </summary>
        internal const int DeviceType = 13;

        public KH2Model()
        {
            Name = Model = "KH2";
            Type = DeviceType;
            Family = "Concert";

            Status = new DeviceStatus() { State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false };
            ConnectionType = "Demo";
            // The default preset is looked up by Type, so Type has to be set before this line.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            // The serial is "K031" followed by the string from Utilits.RandomString(7).
            SerialNumber = "K031" + Utilits.RandomString(7);
        }
    }
}
