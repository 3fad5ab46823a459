/*
 * Marks a preset as invalid (0x00) or valid (0x01).
 */
namespace MelviLix.Devices.BRD28K.Audio.Components.Models
{
    public enum PresetValidity
    {
        Invalid = 0x00,
        Valid = 0x01
    }
}
