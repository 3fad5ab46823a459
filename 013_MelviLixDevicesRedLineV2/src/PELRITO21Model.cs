/*
 * Two sets of demo-model members here: the class attributes register the PELRITO21 demo device
 * with MEF, and the constructor fills in its identity and demo status. The firmware version comes
 * from the default preset for the device's type code.
 */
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
    /// Demo PELRITO21 model; NonShared, so each import builds a new instance with a new random serial.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (IDevice))]
    [Export(typeof (PELRITO21Model))]
    public class PELRITO21Model : PELRITOBaseModel
    {
        #region AutoProperties

        /// <summary>
        /// Type code for this model. The constructor passes it to PresetProvider.GetDefaultPreset
        /// to look up the default firmware version.
        /// </summary>
        internal const int DeviceType = 3;

        #endregion

        #region Ctor

        public PELRITO21Model()
        {
            Name = Model = "PELRITO21";
            Type = DeviceType;
            Family = "Portable";
            Status = new DeviceStatus
                         {State = DeviceLinkState.Demo, SubState = DeviceState.Ready, IsBusy = false};
            FirmVersion =
                PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type).FwVersion;
            ConnectionType = "Demo";
            // A fixed prefix plus seven random characters from Utilits.RandomString.
            SerialNumber = "K031" + Utilits.RandomString(7);
        }

        #endregion
    }
}
