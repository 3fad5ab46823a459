/*
 * Fixed 9-byte layout with no padding, holding two floats and a byte: Hold at offset 0, Decay at
 * 4, CurveId at 8.
 */
using System.Runtime.InteropServices;

namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 9, Pack = 1)]
    public struct CompPkMarshaller
    {
        [MarshalAs(UnmanagedType.R4)]
        public float Hold;

        [MarshalAs(UnmanagedType.R4)]
        public float Decay;

        [MarshalAs(UnmanagedType.U1)]
        public byte CurveId;
    }
}
