/*
 * Fixed 64-byte header block: a 32-byte Name at offset 0, then the single bytes Rev, Guid,
 * Validity and ID at offsets 32 to 35, and finally a 28-byte string that fills the rest (32 + 4 +
 * 28 = 64).
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 64, Pack = 1)]
    public struct FactoryPresetHeaderMarshaller
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte Rev;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte Guid;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte Validity;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte ID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 28)]
        public string DummyData;
    }
}
