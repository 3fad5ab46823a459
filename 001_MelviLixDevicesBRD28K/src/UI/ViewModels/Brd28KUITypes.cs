/*
 * UI type identifiers with explicit hex values; 0x1c to 0x1f and 0x28 to 0x2b each form a
 * consecutive run.
 */
namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    public enum Brd28KUITypes
    {
        Input = 0x1c,
        Output = 0x1d,
        AllChannels = 0x1e,
        Factory = 0x1f,
        General = 0x28,
        Configuration = 0x29,
        OutputConfiguration = 0x2a,
        Preset = 0x2b
    }
}
