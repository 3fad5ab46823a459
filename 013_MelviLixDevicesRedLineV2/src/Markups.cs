/*
 * Describes fixed-size, byte-packed binary records that the interop marshaller converts to and
 * from raw memory. A 384-byte factory preset is built from a 64-byte header, a 64-byte attribute
 * block and a 256-byte payload, and the payload inlines ten filter records and two compressor
 * records so the whole preset is one flat block. Sequential layout with Pack = 1 puts every field
 * right after the previous one, and each trailing string buffer fills the gap up to the declared
 * Size.
 */
using System;
using System.Runtime.InteropServices;

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    /// The numeric fields take 12 bytes (two 2-byte values, four 1-byte values and one 4-byte
    /// float), and the 52-byte string brings the total to the declared 64.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 64, Pack = 1)]
    struct KAFactoryPresetAttributeMarshaller
    {
        [MarshalAs(UnmanagedType.U2, SizeConst = 1)]
        public ushort Pf;

        [MarshalAs(UnmanagedType.U2, SizeConst = 1)]
        public ushort Pow;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte ImpLow;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte ImpHi;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Type;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Sensibility;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float AdjustamentFactor;

        /// <summary>
        /// ByValTStr writes the string into an inline buffer that ends in a null, so at most 51
        /// characters fit and longer text is cut. The default ANSI character set keeps the buffer
        /// at one byte per character.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 52)]
        public string DummyData;
    }

    /// <summary>
    /// Name fills offsets 0–31, the four single bytes take 32–35, and the 28-byte string runs from
    /// 36 to 63.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 64, Pack = 1)]
    struct KAFactoryPresetHeaderMarshaller
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Name;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Rev;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Guid;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Validity;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte ID;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 28)]
        public string DummyData;
    }

    /// <summary>
    /// The three blocks sit back to back at offsets 0, 64 and 128, so 64 + 64 + 256 = 384; resizing
    /// any block moves every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 384, Pack = 1)]
    struct KAFactoryPresetMarshaller
    {
        [MarshalAs(UnmanagedType.Struct, SizeConst = 64)]
        public KAFactoryPresetHeaderMarshaller Header;

        [MarshalAs(UnmanagedType.Struct, SizeConst = 64)]
        public KAFactoryPresetAttributeMarshaller Attribute;

        [MarshalAs(UnmanagedType.Struct, SizeConst = 256)]
        public KAFactoryPresetPayLoadMarshaller PayLoad;
    }

    /// <summary>
    /// The filters take 10 × 13 = 130 bytes, the compressors 13 and 9, Volume 4, Delay 2 and Phase
    /// 1, for 159 in all; the 97-byte string pads this to 256.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 256, Pack = 1)]
    struct KAFactoryPresetPayLoadMarshaller
    {
        /// <summary>
        /// ByValArray stores the ten records inline, with filter i starting at offset 13 × i, so
        /// the last one begins at 117.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public KAFilterMarshaller[] Filters;

        [MarshalAs(UnmanagedType.Struct)]
        public KACompRmsMarshaller CompRms;

        [MarshalAs(UnmanagedType.Struct)]
        public KACompPkMarshaller CompPk;

        /// <summary>
        /// Volume lands at payload offset 152, and like every multi-byte field here it is copied in
        /// the host's byte order.
        /// </summary>
        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Volume;

        [MarshalAs(UnmanagedType.U2, SizeConst = 1)]
        public UInt16 Delay;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Phase;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 97)]
        public string DummyData;
    }

    [StructLayout(LayoutKind.Sequential, Size = 7, Pack = 1)]
    struct KAFactoryPresetUserConfigurationMarshaller
    {
        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte SpeakerGuid;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte SpeakerImpedance;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte PairWhitGuid;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Quantity;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte PairWhitQuantity;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Balancing;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte SpeakerPresetId;
    }

    /// <summary>
    /// The eight 3-byte entries occupy 24 bytes, followed by Max at offset 24 and Min at offset 28,
    /// for 32 in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 32, Pack = 1)]
    struct KAKpotConfigurationMarshaller
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public KAKpotManagedParameterMarshaller[] Parameters;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Max;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Min;
    }

    [StructLayout(LayoutKind.Sequential, Size = 3, Pack = 1)]
    struct KAKpotManagedParameterMarshaller
    {
        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte IsEnable;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte KpotId;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte ParameterId;
    }

    /// <summary>
    /// The floats sit at offsets 0, 4 and 8 and Type at 12, making 13 bytes; Pack = 1 stops default
    /// alignment from rounding this up to 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 13, Pack = 1)]
    struct KAFilterMarshaller
    {
        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Frequency;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Boost;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Q;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte Type;
    }

    [StructLayout(LayoutKind.Sequential, Size = 13, Pack = 1)]
    struct KACompRmsMarshaller
    {
        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float RmsTc;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Hold;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Decay;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte CurveId;
    }

    /// <summary>
    /// Two floats and CurveId make 9 bytes; within the payload this record starts at offset 143,
    /// right after the 130 filter bytes and the 13-byte RMS record.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 9, Pack = 1)]
    struct KACompPkMarshaller
    {
        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Hold;

        [MarshalAs(UnmanagedType.R4, SizeConst = 1)]
        public float Decay;

        [MarshalAs(UnmanagedType.U1, SizeConst = 1)]
        public byte CurveId;
    }
}
