/*
 * Fixed 256-byte payload. Ten 13-byte filters take 130 bytes. The 13-byte RMS and 9-byte peak
 * compressor blocks follow, then Volume, Delay and Phase, which together reach offset 159. A
 * 97-byte string pads the payload to 256.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 256, Pack = 1, CharSet = CharSet.Ansi)]
    public struct FactoryPresetPayLoadMarshaller
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public FilterMarshaller[] Filters;

        [MarshalAs(UnmanagedType.Struct)]
        public CompRmsMarshaller CompRms;

        [MarshalAs(UnmanagedType.Struct)]
        public CompPkMarshaller CompPk;

        [MarshalAs(UnmanagedType.R4)]
        public float Volume;

        [MarshalAs(UnmanagedType.U2)]
        public ushort Delay;

        [MarshalAs(UnmanagedType.U1)]
        public byte Phase;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 97)]
        public string DummyData;
    }
}
