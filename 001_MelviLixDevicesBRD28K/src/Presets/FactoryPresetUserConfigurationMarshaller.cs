/*
 * Seven consecutive single-byte fields with no padding (Pack = 1, Size = 7), running from
 * SpeakerGuid at offset 0 to SpeakerPresetId at offset 6 in declaration order. Each value must fit
 * 0 to 255, and reordering the fields changes the byte layout.
 */
using System.Runtime.InteropServices;
using MelviLix.Audio.Components;
using MelviLix.Protocols.Zalsara;

namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 7, Pack = 1)]
    public struct FactoryPresetUserConfigurationMarshaller
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte SpeakerGuid;

        [MarshalAs(UnmanagedType.U1)]
        public byte SpeakerImpedance;

        [MarshalAs(UnmanagedType.U1)]
        public byte PairWhitGuid;

        [MarshalAs(UnmanagedType.U1)]
        public byte Quantity;

        [MarshalAs(UnmanagedType.U1)]
        public byte PairWhitQuantity;

        [MarshalAs(UnmanagedType.U1)]
        public byte Balancing;

        [MarshalAs(UnmanagedType.U1)]
        public byte SpeakerPresetId;
    }
}
