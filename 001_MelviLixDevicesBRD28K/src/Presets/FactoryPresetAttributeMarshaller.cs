/*
 * Fixed 64-byte attribute block with Pack = 1. Pf sits at offset 0 and Pow at 2, followed by four
 * single bytes at offsets 4 to 7 and the AdjustamentFactor float at 8. A 52-byte string then fills
 * the block, giving 12 + 52 = 64.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 64, Pack = 1)]
    public struct FactoryPresetAttributeMarshaller
    {
        [MarshalAs(UnmanagedType.U2)]
        public ushort Pf;

        [MarshalAs(UnmanagedType.U2)]
        public ushort Pow;

        [MarshalAs(UnmanagedType.U1)]
        public byte ImpLow;

        [MarshalAs(UnmanagedType.U1)]
        public byte ImpHi;

        [MarshalAs(UnmanagedType.U1)]
        public byte Type;

        [MarshalAs(UnmanagedType.U1)]
        public byte Sensibility;

        [MarshalAs(UnmanagedType.R4)]
        public float AdjustamentFactor;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 52)]
        public string DummyData;
    }
}
