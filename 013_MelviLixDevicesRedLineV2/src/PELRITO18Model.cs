/*
 * Builds a PELRITO18 unit that starts in demo state, so the shared base model can run without
 * hardware; it takes its firmware version from the default preset stored for its device type and
 * makes up a serial number.
 */
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Preset;
using Core.Framework.Services.UI;
using Core.Framework.Utility;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Protocols.Zalsara;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using Brds28KPresetInfo = MelviLix.Devices.BRD28K.Presets.Brd28KPresetInfo;

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    /// NonShared means MEF creates a new PELRITO18Model for every import, so each one gets its own demo
    /// state and serial number.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(PELRITO18Model))]
    [Export(typeof(IDevice))]
    public class PELRITO18Model : PELRITOBaseModel
    {

        internal const int DeviceType = 6;

        #region ctor

        public PELRITO18Model()
        {

            Name = Model = "PELRITO18";
            Type = DeviceType;
            Family = "Portable";
            Status = new DeviceStatus { State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false };

            // The lookup is keyed by the numeric Type assigned just above, so Type must be set
            // before this call.
            var lastPresetInfo = PresetProvider.GetDefaultPreset<Brds28KPresetInfo>(Type);
            FirmVersion = lastPresetInfo.FwVersion;
            ConnectionType = "Demo";
            // Gives an 11-character serial: the fixed four-character prefix plus seven random
            // characters.
            SerialNumber = "K031" + Utilits.RandomString(7);
        }


        #endregion
    }
}
