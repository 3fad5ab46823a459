/*
 * Describes a demo-mode device model that MEF exports as IDevice and as its own type. Its
 * constructor fills in name, type code, family, a ready demo status, the firmware version from its
 * type's default preset, a random serial number and an amplifier.
 */
namespace MelviLix.Devices.RedLineV2
{
    using System.ComponentModel.Composition;

    using Core.Framework;
    using Core.Framework.Services.Device;
    using Core.Framework.Utility;

    using MelviLix.Devices.BRD28K.Presets;

    [Export(typeof(PELRITO12MKIModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IDevice))]
    internal class PELRITO12MKIModel : KMTMKIBaseModel
    {
        internal const int DeviceType = 19;

        public PELRITO12MKIModel()
        {
            this.Name = this.Model = "PELRITO12MKI";
            this.Type = DeviceType;
            this.Family = ModelFamily;
            this.Status = new DeviceStatus
            {
                State = DeviceLinkState.Demo,
                SubState = DeviceState.Ready,
                IsBusy = false
            };

            // Needs Type to be set first, because the default preset is looked up by this.Type.
            this.FirmVersion = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(this.Type).FwVersion;
            this.Status.State = DeviceLinkState.Demo;
            this.ConnectionType = "Demo";
            this.SerialNumber = "K056" + Utilits.RandomString(7);
            this.Amp = new Amplifier(4, 2000, "Powersoft 3004 PFC2");
        }
    }
}
