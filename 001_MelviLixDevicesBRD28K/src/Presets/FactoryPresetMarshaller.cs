/*
 * Complete 384-byte factory preset image, built by nesting the 64-byte header, the 64-byte
 * attribute block and the 256-byte payload in that order, so Size equals 64 + 64 + 256.
 */
using System.Runtime.InteropServices;

// ReSharper disable once CheckNamespace
namespace MelviLix.Devices.BRD28K.Presets
{
    [StructLayout(LayoutKind.Sequential, Size = 384, Pack = 1, CharSet = CharSet.Ansi)]
    public struct FactoryPresetMarshaller
    {
        [MarshalAs(UnmanagedType.Struct)]
        public FactoryPresetHeaderMarshaller Header;

        [MarshalAs(UnmanagedType.Struct)]
        public FactoryPresetAttributeMarshaller Attribute;

        [MarshalAs(UnmanagedType.Struct)]
        public FactoryPresetPayLoadMarshaller PayLoad;
    }
}
