/*
 * Converts a BRD28K preset to a flat byte image and reads such an image back.
 * FromPresetInfoToBinary fills a 6144-byte buffer with 0xFF. For each DSP it writes a 64-byte
 * header followed by 6-byte entries for parameter ids 0 to 255. It then writes both DSPs' 256
 * four-byte values, two V1000 bytes and, for the configurable preset type, four 7-byte speaker
 * configurations. FromBinaryToPresetInfo walks the same layout in the same order, overwriting a
 * default preset. Both fetch that default through PresetProvider, and both turn any exception into
 * a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Utility;

namespace MelviLix.Devices.BRD28K.Presets
{
    public static class DevicePresetMarshaller
    {
        /// <summary>
        /// Two DSPs, A then B, each addressed by parameter ids 0 to 255; each section of the image
        /// repeats once per DSP in that order.
        /// </summary>
        private const int DSP_NUM = 2;
        private const int PARAM_NUM_PER_DSP = 256;
        private const int PARAM_VALUE_PAGE_SIZE = 1024;
        private const int TYPE_MUX23_2 = 39;
        private const int TYPE_MUX23_3 = 40;
        private const int TYPE_ENV_4POINT = 22;
        private const int TYPE_VM = 44;
        private const int TYPE_VM_1701 = 57;


        /// <summary>
        /// Serialises the preset. Each parameter's SAddres is taken from the default preset for the
        /// same device type and firmware. Returns null when anything throws or when a DSP's counted
        /// entries cannot all be written.
        /// </summary>
        public static Byte[] FromPresetInfoToBinary<T>(this T Preset, Assembly Assembly = null) where T : Brd28KPresetInfo
        {
            try
            {
                T defaultPreset = null;
                // With no assembly given, the defaults come from Assembly.GetCallingAssembly(),
                // the assembly that called this method.
                if (Assembly == null)
                    defaultPreset = PresetProvider.GetDefaultPreset<T>(Preset.DeviceType,
                        new FirmwareVersionRange(new Version(), Preset.FwVersion, false), Assembly.GetCallingAssembly());
                else
                    defaultPreset = PresetProvider.GetDefaultPreset<T>(Preset.DeviceType,
                        new FirmwareVersionRange(new Version(), Preset.FwVersion, false), Assembly);

                // The largest layout is 2 × (64 + 256 × 6) = 3200 header bytes, plus 2 × 256 × 4 =
                // 2048 value bytes, plus 2 V1000 bytes and 4 × 7 configuration bytes, 5278 in all.
                // Bytes past the written data keep 0xFF.
                var retArr = new Byte[6144];

                for (var i = 0; i < retArr.Length; ++i)
                    retArr[i] = 0xFF;

                var headConfigArray = new HEADER_CONFIG[DSP_NUM];

                var ptr = 0;
                var nameUnicode = new char[32];

                for (var i = 0; i < 32; ++i)
                    nameUnicode[i] = (char) 0;

                // Encoding.ASCII gives one byte per character and turns non-ASCII characters into
                // '?', so the copy length matches. A name over 32 characters overruns nameUnicode
                // and the copy throws, giving null.
                Array.Copy(Encoding.ASCII.GetBytes(Preset.Name.ToCharArray()), 0, nameUnicode, 0, Preset.Name.Length);

                // Both DSP headers carry the same name; the reader takes it from the second.
                headConfigArray[0].name = new String(nameUnicode);
                headConfigArray[1].name = new String(nameUnicode);

                var dspAParams = new List<Parameter>[DSP_NUM];
                dspAParams[0] = new List<Parameter>(PARAM_NUM_PER_DSP);
                dspAParams[1] = new List<Parameter>(PARAM_NUM_PER_DSP);

                dspAParams[0].AddRange(Preset.GetDspAParameter());
                dspAParams[1].AddRange(Preset.GetDspBParameter());

                dspAParams[0].ForEach(param =>
                {
                    // FirstOrDefault returns null when the defaults lack this Id; the dereference
                    // then throws and the whole call returns null.
                    param.SAddres = defaultPreset.GetDspAParameter().FirstOrDefault(x => x.Id == param.Id).SAddres;
                });

                dspAParams[1].ForEach(param =>
                {
                    param.SAddres = defaultPreset.GetDspBParameter().FirstOrDefault(x => x.Id == param.Id).SAddres;
                });

                // Parameters with Type and SubType both 0 get no header entry, so they are left
                // out of the count. Each counted entry takes 6 bytes, e.g. 40 counted parameters
                // give param_num 40 and bin_dataSize 240.
                headConfigArray[0].bin_dataSize = (uint) (dspAParams[0].Count(x => !(x.Type == 0 && x.SubType == 0))*6);
                headConfigArray[1].bin_dataSize = (uint) (dspAParams[1].Count(x => !(x.Type == 0 && x.SubType == 0))*6);

                headConfigArray[0].param_num = (ushort) dspAParams[0].Count(x => !(x.Type == 0 && x.SubType == 0));
                headConfigArray[1].param_num = (ushort) dspAParams[1].Count(x => !(x.Type == 0 && x.SubType == 0));

                headConfigArray[0].ver = 1;
                headConfigArray[1].ver = 1;

                for (var dspIdx = 0; dspIdx < DSP_NUM; ++dspIdx)
                {
                    var headerBytes = Utilits.StructureToByteArray<HEADER_CONFIG>(headConfigArray[dspIdx]);
                    Array.Copy(headerBytes, 0, retArr, ptr, 64);
                    ptr += 64;

                    int paramsLeft = headConfigArray[dspIdx].param_num;

                    // Only ids 0 to 255 are visited, and Find returns just the first parameter
                    // with an id. The loop ends early once every counted entry is written.
                    for (var idx = 0; paramsLeft > 0 && idx < PARAM_NUM_PER_DSP; ++idx)
                    {
                        var param = dspAParams[dspIdx].Find(x => x.Id == idx);

                        if (param == null)
                        {
                            continue;
                        }

                        // This entry is skipped and was not counted in param_num.
                        if (param.Type == 0 && param.SubType == 0)
                            continue;

                        var hdr = new byte[6];

                        // Id and the low 16 bits of SAddres are stored high byte first, e.g.
                        // SAddres 0x1234 becomes 0x12, 0x34. Type and SubType keep only their low
                        // 8 bits.
                        var paramId = (UInt16) (param.Id);
                        var paramType = (byte) (param.Type & 0xFF);
                        var paramSubType = (byte) (param.SubType & 0xFF);

                        hdr[0] = (byte) ((paramId >> 8) & 0xFF);
                        hdr[1] = (byte) ((paramId) & 0xFF);

                        hdr[2] = (byte) ((param.SAddres >> 8) & 0xFF);
                        hdr[3] = (byte) ((param.SAddres) & 0xFF);

                        hdr[4] = paramType;
                        hdr[5] = paramSubType;

                        Array.Copy(hdr, 0, retArr, ptr, 6);
                        ptr += 6;
                        paramsLeft--;
                    }

                    // A counted parameter with an id above 255, or a second one sharing an id, is
                    // never reached, so paramsLeft stays above zero and no image is returned.
                    if (paramsLeft != 0)
                        return null;
                }

                // The value block has 256 four-byte slots per DSP, indexed by id, which is 1024
                // bytes per DSP. It includes slots for Type 0/SubType 0 parameters; an id with no
                // parameter writes 0.
                for (var dspIdx = 0; dspIdx < DSP_NUM; ++dspIdx)
                {
                    for (var i = 0; i < PARAM_NUM_PER_DSP; ++i)
                    {
                        var param = dspAParams[dspIdx].Find(x => x.Id == i);

                        uint rawValue = 0;
                        if (param != null)
                            rawValue = BitConverter.ToUInt32(BitConverter.GetBytes(param.Value), 0);

                        Array.Copy(BitConverter.GetBytes(rawValue), 0, retArr, ptr, 4);
                        ptr += 4;
                    }
                }

                // Mode and Preset are each cast to a single byte, keeping only their low 8 bits.
                Array.Copy(new Byte[] {(byte) Preset.V1000Info.Mode, (byte) Preset.V1000Info.Preset}, 0,
                    retArr,
                    ptr, 2);
                ptr += 2;

                // Only exactly Brd28KConfigurablePresetInfo matches, not a subclass; for any other
                // type the image ends after the V1000 bytes.
                if (typeof (T) == typeof (Brd28KConfigurablePresetInfo))
                    for (int i = 0; i < 4; ++i)
                    {
                        byte[] confArr =
                            Utilits.StructureToByteArray<FactoryPresetUserConfigurationMarshaller>(
                                new FactoryPresetUserConfigurationMarshaller()
                                {
                                    Balancing =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i].Balancing,
                                    PairWhitGuid =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i].PairWhitGuid,
                                    PairWhitQuantity =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i]
                                            .PairWhitQuantity,
                                    Quantity =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i].Quantity,
                                    SpeakerGuid =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i].SpeakerGuid,
                                    SpeakerImpedance =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i]
                                            .SpeakerImpedance,
                                    SpeakerPresetId =
                                        (Preset as Brd28KConfigurablePresetInfo).Configurations[i]
                                            .SpeakerPresetId
                                });

                        // Only the first 7 bytes of each marshalled configuration are copied; the
                        // reader copies the same 7 bytes back per configuration.
                        Array.Copy(confArr, 0, retArr, ptr, 7);
                        ptr += 7;
                    }

                return retArr;
            }

            catch
            {
                // Any exception, including one from a null Preset or Name, becomes a null result
                // instead of propagating.
                return null;
            }
        }


        /// <summary>
        /// Reads an image made by FromPresetInfoToBinary back into a preset. The image holds no UI
        /// entities or channels, so they come from the default preset of the device type and
        /// firmware (resources of the calling assembly unless one is given); each of its
        /// parameters takes the value, and where the table lists it the type and subtype, of the
        /// image. Any error gives null.
        /// </summary>
        public static T FromBinaryToPresetInfo<T>(Byte[] binary, int type, Version fw, Assembly Assembly = null) where T : Brd28KPresetInfo
        {
            try
            {
                T preset = null;
                if (Assembly == null)
                    preset = PresetProvider.GetDefaultPreset<T>(type,
                        new FirmwareVersionRange(new Version(), fw, false), Assembly.GetCallingAssembly());
                else
                    preset = PresetProvider.GetDefaultPreset<T>(type,
                        new FirmwareVersionRange(new Version(), fw, false), Assembly);

                var ptr = 0;
                var header = new HEADER_CONFIG();
                var table = new Dictionary<int, byte[]>[DSP_NUM];
                for (var dspIdx = 0; dspIdx < DSP_NUM; ++dspIdx)
                {
                    var headerBytes = new byte[64];
                    Array.Copy(binary, ptr, headerBytes, 0, 64);
                    header = Utilits.ByteArrayToStructure<HEADER_CONFIG>(headerBytes);
                    ptr += 64;

                    table[dspIdx] = new Dictionary<int, byte[]>();
                    // param_num decides how many 6-byte entries follow, and so where the next
                    // header or the value block starts. An image shorter than its headers claim
                    // makes a copy or index throw, giving null.
                    for (var i = 0; i < header.param_num; ++i)
                    {
                        // Bytes 0–1 give the id, high byte first, and bytes 4–5 give type and
                        // subtype. Bytes 2–3, the SAddres, are skipped, so addresses stay those of
                        // the default preset. A repeated id keeps its last entry.
                        table[dspIdx][(binary[ptr] << 8) | binary[ptr + 1]] = new[] { binary[ptr + 4], binary[ptr + 5] };
                        ptr += 6;
                    }
                }

                // header still holds the second DSP's header here; trailing null padding is
                // trimmed from its name.
                preset.Name = header.name.TrimEnd('\0');
                preset.DeviceType = type;
                preset.FwVersion = fw;

                for (var dspIdx = 0; dspIdx < DSP_NUM; ++dspIdx)
                {
                    var parameters = (dspIdx == 0 ? preset.GetDspAParameter() : preset.GetDspBParameter()).ToList();
                    for (var i = 0; i < PARAM_NUM_PER_DSP; ++i)
                    {
                        // Every slot is read, whether or not a parameter has that id, so ptr stays
                        // aligned; the value goes to each parameter with the id.
                        var value = BitConverter.ToSingle(binary, ptr);
                        ptr += 4;
                        foreach (var param in parameters.Where(x => x.Id == i))
                        {
                            param.Value = value;
                            // Parameters written with Type 0 and SubType 0 had no entry, so they
                            // keep the default preset's type and subtype.
                            if (table[dspIdx].ContainsKey(i))
                            {
                                param.Type = table[dspIdx][i][0];
                                param.SubType = table[dspIdx][i][1];
                            }
                        }
                    }
                }

                // The byte is cast straight to V1000Mode, so any byte value yields an enum value,
                // named or not.
                preset.V1000Info.Mode = (V1000Mode)binary[ptr];
                preset.V1000Info.Preset = binary[ptr + 1];
                ptr += 2;

                if (typeof (T) == typeof (Brd28KConfigurablePresetInfo))
                    for (int i = 0; i < 4; ++i)
                    {
                        var confArr = new byte[7];
                        Array.Copy(binary, ptr, confArr, 0, 7);
                        ptr += 7;
                        var conf = Utilits.ByteArrayToStructure<FactoryPresetUserConfigurationMarshaller>(confArr);
                        // The decoded fields are written onto the default preset's configuration
                        // at the same index.
                        var info = (preset as Brd28KConfigurablePresetInfo).Configurations[i];
                        info.Balancing = conf.Balancing;
                        info.PairWhitGuid = conf.PairWhitGuid;
                        info.PairWhitQuantity = conf.PairWhitQuantity;
                        info.Quantity = conf.Quantity;
                        info.SpeakerGuid = conf.SpeakerGuid;
                        info.SpeakerImpedance = conf.SpeakerImpedance;
                        info.SpeakerPresetId = conf.SpeakerPresetId;
                    }

                return preset;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Matches an entry whose UI entity has Guid -1; T plays no part in the test.
        /// </summary>
        private static bool IsFactoryExpandedInfo<T>(
            KeyValuePair<UIEntityInfo, Dictionary<MelviLix.Audio.Components.Channel, List<Parameter>>> x)
            where T : Brd28KPresetInfo
            => x.Key.Guid == -1;

        /// <summary>
        /// Fixed 64-byte header: ver at offset 0, param_num at 2, bin_dataSize at 4, and a
        /// 32-character name at 8. The writer copies exactly 64 bytes of it, and the reader reads
        /// back exactly 64.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Pack = 1, Size = 64)]
        private struct HEADER_CONFIG
        {
            [FieldOffset(0)] [MarshalAs(UnmanagedType.U2)] public UInt16 ver;
            [FieldOffset(2)] [MarshalAs(UnmanagedType.U2)] public UInt16 param_num;
            [FieldOffset(4)] [MarshalAs(UnmanagedType.U4)] public UInt32 bin_dataSize;
            [FieldOffset(8)] [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public String name;
        }

        private struct PARAMETER
        {
            public Byte Type;
            public Byte SType;
            public UInt16 SAddres;
            public Single ValueF;
            public UInt32 ValueU;
            public Byte Id;
        }
    }
}
