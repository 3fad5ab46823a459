#region Library Refrences

using System.ComponentModel.Composition;
using System.IO.Ports;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using Core.Framework.Services.Device;
using Core.Framework.Utility;

#endregion

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    /// Demo PELRITO12 model; exported both as itself and as IDevice, and NonShared so every import gets
    /// a fresh instance with its own random serial number.
    /// </summary>
    [Export(typeof (PELRITO12Model))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IDevice))]
    public class PELRITO12Model : PELRITOBaseModel
    {
        /// <summary>
        /// Device type code; the firmware version below is looked up by this value, so it must
        /// match a default preset entry.
        /// </summary>
        internal const int DeviceType = 0x7;

        #region Ctor

        public PELRITO12Model()
        {
            Name = Model = "PELRITO12";
            Type = DeviceType;
            Family = "Portable";
            Status = new DeviceStatus
                         {State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false};
            // Type must be set before this line, since the default preset is chosen by Type.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            ConnectionType = "Demo";
            // Fixed prefix plus seven random characters, so each demo instance gets a different
            // serial.
            SerialNumber = "K031" + Utilits.RandomString(7);
        }

        #endregion
    }

    /// <summary>
    /// Demo KF12MT model; built the same way as PELRITO12 but with its own type code.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (KF12MTModel))]
    [Export(typeof (IDevice))]
    public class KF12MTModel : PELRITOBaseModel
    {
        /// <summary>
        /// Type code used to pick this model's default preset and firmware version.
        /// </summary>
        internal const int DeviceType = 0xb;

        #region Ctor

        public KF12MTModel()
        {
            Name = Model = "KF12MT";
            Type = DeviceType;
            Family = "Portable";
            Status = new DeviceStatus
            {
                State = DeviceLinkState.Demo,
                SubState = DeviceState.Ready,
                IsBusy = false
            };
            // Relies on Type having been set two steps above.
            FirmVersion = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            ConnectionType = "Demo";
            SerialNumber = "K031" + Utilits.RandomString(7);
        }

        #endregion
    }
}
