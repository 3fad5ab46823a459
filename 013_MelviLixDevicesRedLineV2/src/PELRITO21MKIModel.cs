/*
 * Sets up a demo-mode device model, exported through MEF both as IDevice and as its own type. The
 * constructor assigns identity, type code 16, family, a ready demo status, the firmware version of
 * that type's default preset, a random serial and an amplifier.
 */
namespace MelviLix.Devices.RedLineV2
{
    using System.ComponentModel.Composition;

    using Core.Framework;
    using Core.Framework.Services.Device;
    using Core.Framework.Utility;

    using MelviLix.Devices.BRD28K.Presets;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    [Export(typeof(PELRITO21MKIModel))]
    internal class PELRITO21MKIModel : KMTMKIBaseModel
    {
        internal const int DeviceType = 16;

        public PELRITO21MKIModel()
        {
            this.Name = this.Model = "PELRITO21MKI";
            this.Type = DeviceType;
            this.Family = ModelFamily;
            this.Status = new DeviceStatus
            {
                State = DeviceLinkState.Demo,
                SubState = DeviceState.Ready,
                IsBusy = false
            };

            this.FirmVersion = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(this.Type).FwVersion;
            this.Status.State = DeviceLinkState.Demo;
            this.ConnectionType = "Demo";
            // The serial is a fixed prefix plus seven random characters, so separate instances
            // normally get different serials.
            this.SerialNumber = "K056" + Utilits.RandomString(7);
            this.Amp = new Amplifier(4, 2000, "Powersoft 3004 PFC2");
        }
    }
}
