/*
 * One 13-byte filter entry: Frequency, Boost and Q floats at offsets 0, 4 and 8, then the Type
 * byte at 12. The payload stores ten of these back to back.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 13, Pack = 1)]
    public struct FilterMarshaller
    {
        [MarshalAs(UnmanagedType.R4)]
        public float Frequency;
        
        [MarshalAs(UnmanagedType.R4)]
        public float Boost;
        
        [MarshalAs(UnmanagedType.R4)]
        public float Q;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte Type;
    }
}
