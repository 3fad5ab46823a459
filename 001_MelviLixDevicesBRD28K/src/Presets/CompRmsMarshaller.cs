/*
 * Fixed 13-byte layout with Pack = 1, so the fields sit without padding: RmsTc at offset 0, Hold
 * at 4, Decay at 8 and CurveId at 12.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 13, Pack = 1)]
    public struct CompRmsMarshaller
    {
        [MarshalAs(UnmanagedType.R4)]
        public float RmsTc;

        [MarshalAs(UnmanagedType.R4)]
        public float Hold;
        
        [MarshalAs(UnmanagedType.R4)]
        public float Decay;

        [MarshalAs(UnmanagedType.U1)]
        public byte CurveId;
    }
}
