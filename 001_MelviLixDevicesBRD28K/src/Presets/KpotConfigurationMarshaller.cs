/*
 * Fixed 32-byte block: eight 3-byte parameter entries fill offsets 0 to 23, then the Max float
 * sits at 24 and the Min float at 28 (8 × 3 + 4 + 4 = 32).
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 32, Pack = 1)]
    public struct KpotConfigurationMarshaller
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public KpotManagedParameterMarshaller[] Parameters;
        
        [MarshalAs(UnmanagedType.R4)]
        public float Max;
        
        [MarshalAs(UnmanagedType.R4)]
        public float Min;
    }
}
