/*
 * Three unpadded bytes per entry: IsEnable, KpotId and ParameterId at offsets 0, 1 and 2. Eight of
 * these entries make up a kpot configuration block.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 3, Pack = 1)]
    public struct KpotManagedParameterMarshaller
    {
        [MarshalAs(UnmanagedType.U1)]
        public byte IsEnable;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte KpotId;
        
        [MarshalAs(UnmanagedType.U1)]
        public byte ParameterId;
    }
}
