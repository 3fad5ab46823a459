/*
 * Fixed 48-byte header: the tap_num ushort at 0, the bin_dataSize and crc uints at 2 and 6, a
 * 32-byte name at 10 and a 6-byte string at 42, totalling 48.
 */
using System.Runtime.InteropServices;

namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 48, Pack = 1)]
    public struct FirHeaderMarshaller
    {
        [MarshalAs(UnmanagedType.U2)]
        public ushort tap_num;
        
        [MarshalAs(UnmanagedType.U4)]
        public uint bin_dataSize;
        
        [MarshalAs(UnmanagedType.U4)]
        public uint crc;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string name;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
        public string dummy;
    }
}
