/*
 * Auto power-off setting with explicit values: None 0, On 1, Off 2.
 */
namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    public enum AutoPowerOffMode
    {
        None = 0x00,

        On = 0x01,

        Off = 0x2
    }
}
