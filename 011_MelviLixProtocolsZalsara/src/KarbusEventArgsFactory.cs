/*
 * Turns a decoded protocol response into a typed EventArgs for the rest of the application. A
 * static constructor fills a table, once, that maps each response command name to a converter.
 * Factorize looks up the response's Command string in that table and runs the converter, which
 * unboxes the parameters it needs from response.Parameters and builds one event-args object. Any
 * failure in that path yields EventArgs.Empty. Three internal helpers with out parameters parse
 * the device header, serial number and MCU firmware version. Callers use them directly, not
 * through the table, and they report failure by returning false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara {
    /// <summary>
    /// Stateless apart from the lookup table, which is written only in the static constructor and
    /// afterwards only read.
    /// </summary>
    public static class KarbusEventArgsFactory {
        /// <summary>
        /// Keys are compared with the default string comparer, so a response's Command must match a
        /// key exactly, including case, to be converted.
        /// </summary>
        private static Dictionary<string, Func<KarbusResponce, EventArgs>> m_AvailableResposes;

        /// <summary>
        /// Dictionary.Add throws on a key that is already present. Such a throw would make the type
        /// initializer fail, and every later use of this class would then throw
        /// TypeInitializationException.
        /// </summary>
        static KarbusEventArgsFactory() {
            m_AvailableResposes = new Dictionary<string, Func<KarbusResponce, EventArgs>>();

            // GetMcuFirmwareVersionResponse is overloaded; conversion to Func<KarbusResponce,
            // EventArgs> selects the one-argument private overload, not the bool overload with an
            // out parameter.
            m_AvailableResposes.Add("Get_Micro_Fw", GetMcuFirmwareVersionResponse);
            m_AvailableResposes.Add("Get_Parameter", GetParameterResponse);
            m_AvailableResposes.Add("Get_Parameter_Info", GetParameterInfoResponse);
            m_AvailableResposes.Add("Set_Parameter_Info", SetParameterInfoResponse);
            m_AvailableResposes.Add("Set_Parameter_Light", SetParameterLightResponse);
            m_AvailableResposes.Add("Get_Preset_Name", GetPresetNameResponse);
            m_AvailableResposes.Add("Load_Preset", LoadPresetResponse);
            m_AvailableResposes.Add("Save_Preset", SavePresetResponse);
            m_AvailableResposes.Add("Get_Anything_Changed", GetAnythingChangedResponse);
            m_AvailableResposes.Add("Set_Parameter", SetParameterResponse);
            m_AvailableResposes.Add("Get_V1000_Mode", GetV1000ModeResponse);
            m_AvailableResposes.Add("Set_V1000_Mode", SetV1000ModeResponse);
            m_AvailableResposes.Add("Set_V1000_Delay", SetV1000DelayResponse);
            m_AvailableResposes.Add("Get_V1000_Delay", GetV1000DelayResponse);
            m_AvailableResposes.Add("Get_V1000_PresetId", GetV1000PresetIdResponse);
            m_AvailableResposes.Add("Set_V1000_PresetId", SetV1000PresetIdResponse);
            m_AvailableResposes.Add("EEP_ReadBlk", EEPReadBlkResponse);
            m_AvailableResposes.Add("EEP_WriteBlk", EEPWriteBlkResponse);
            m_AvailableResposes.Add("Export_Preset", ExportPresetResponse);
            m_AvailableResposes.Add("Import_Preset", ImportPresetResponse);
            m_AvailableResposes.Add("Set_Lcd_On", SetLcdOnResponse);
            m_AvailableResposes.Add("Set_Lcd_Off", SetLcdOffResponse);
            m_AvailableResposes.Add("Set_Lcd_Autodim", SetLcdAutoPowerOffResponse);
            m_AvailableResposes.Add("Update_Micro_Fw", UpdateMicroFirmwareResponse);
            m_AvailableResposes.Add("Update_Dsp_Fw", UpdateDspFirmwareResponse);
            m_AvailableResposes.Add("Update_Resources", UpdateResourceResponse);
            m_AvailableResposes.Add("Set_Preset_Valid", SetPresetValidResponse);
            m_AvailableResposes.Add("Check_Preset_Validity", CheckPresetValidityResponse);
            // This key comes from a constant defined outside this class. It must not equal any of
            // the literal keys here, or the Add above fails during type initialization.
            m_AvailableResposes.Add(ProtocolManagerGenericCommand.DiscoveryCommand, DiscoveryResponse);

            m_AvailableResposes.Add("AdcReadCommand", ReadAdcResponse);

            m_AvailableResposes.Add("Preset_Get_Count", GetFactoryPresetCountResponse);
            m_AvailableResposes.Add("Preset_Read_Header", ReadPresetHeaderResponse);
            m_AvailableResposes.Add("Preset_Read_Configuration", ReadOuptuConfigurationResponse);
            m_AvailableResposes.Add("Preset_Read_Attribute", ReadPresetAttributeResponse);
            m_AvailableResposes.Add("KPot_Read_Configuration", ReadKPotConfigurationResponse);
            m_AvailableResposes.Add("KPot_Write_Configuration", WriteKPotConfigurationResponse);
            m_AvailableResposes.Add("Preset_Write", WritePresetResponse);
            m_AvailableResposes.Add("Preset_Read", ReadPresetResponse);

            // The four flash-control commands share one converter that reports only the result
            // code. The flash dump needs its data and has its own converter.
            m_AvailableResposes.Add("Select_Flash_Area", NotNeedProcessResponse);
            m_AvailableResposes.Add("Erase_Flash_Area", NotNeedProcessResponse);
            m_AvailableResposes.Add("Progam_Flash_Data", NotNeedProcessResponse);
            m_AvailableResposes.Add("Micro_Reboot_Command", NotNeedProcessResponse);
            m_AvailableResposes.Add("Dump_Flash_Data", FlashDumpResponse);

            m_AvailableResposes.Add("LCD_READ_REG", LcdReadResponse);

            m_AvailableResposes.Add("Micro_Set_Thr_Command", SetMcuThreshold);
            m_AvailableResposes.Add("Micro_Get_Thr_Command", GetMcuThreshold);

            m_AvailableResposes.Add("Led_Get_Command", GetLed);
            m_AvailableResposes.Add("Led_Set_Command", SetLed);
            
        }


        /// <summary>
        /// Works for every registered command without per-command code: unknown names and converter
        /// failures end in the same fallback.
        /// </summary>
        public static EventArgs Factorize(KarbusResponce responce) {
            try {
                // Throws KeyNotFoundException for an unregistered command. A converter throws
                // InvalidCastException when a parameter holds a different boxed type, and a
                // NullReferenceException occurs for a null response or missing data; all of these
                // are caught below.
                return m_AvailableResposes[responce.Command](responce);
            }
            catch {
                // Callers cannot tell an unknown command from a malformed response: both give
                // EventArgs.Empty, so check for it before casting to a specific event-args type.
                return EventArgs.Empty;
            }
        }

        /// <summary>
        /// Parses the raw header bytes, so the stream must hold at least 64 bytes: the status block
        /// is read from offsets 56 to 63. The name comes from offsets 7 to 54.
        /// </summary>
        internal static bool GetDeviceHeaderResponse(KarbusResponce response, out int Type, out String Name, out Version DspFirmwareVersion) {
            try {
                // Throws if the parameter is not a byte array; the catch below then supplies
                // defaults.
                var tmpData = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
                var nameBuffer = new byte[48];
                var tmpStatus = new byte[8];

                // Array.Copy throws ArgumentException when the source is shorter than offset plus
                // length. A stream shorter than 64 bytes therefore ends in the catch.
                Array.Copy(tmpData, 56, tmpStatus, 0, 8);
                Array.Copy(tmpData, 7, nameBuffer, 0, 48);
                // All 48 bytes are decoded, including any NUL padding; trailing characters are
                // removed by the split below.
                var tmpName = Encoding.UTF8.GetString(nameBuffer);

                var deviceType = tmpStatus[0];
                // Status byte 3 overrides the type only when byte 0 is 3 and byte 3 is non-zero.
                // Example: status {3,2,5,7,...} gives Type 7, while {3,2,5,0,...} keeps Type 3 and
                // {4,2,5,7,...} keeps Type 4.
                if (tmpStatus[3] != 0 && tmpStatus[0] == 3) deviceType = tmpStatus[3];

                Type = deviceType;
                // Keeps the text before the first NUL. A name with no NUL keeps all 48 decoded
                // bytes.
                Name = tmpName.Split('\x00')[0];
                // Major is status byte 1 and minor is status byte 2; e.g. bytes 2 and 5 give
                // version 2.5.
                DspFirmwareVersion = new Version(tmpStatus[1], tmpStatus[2]);

                return true;
            }
            catch {
                // C# requires every out parameter to be assigned on this path too, because the try
                // block may have failed before assigning them. The defaults are type 0, an empty
                // name and version 0.0.
                Type = 0;
                Name = String.Empty;
                DspFirmwareVersion = new Version();
                return false;
            }
        }

        /// <summary>
        /// Returns false with an empty serial when the result code is not KARBUS_OK, or when
        /// reading or decoding throws.
        /// </summary>
        internal static bool GetSerialNumberResponse(KarbusResponce response, out string SerialNumber) {
            try {
                SerialNumber = string.Empty;
                // be careful, this response is not same as the others.
                if ((int)response.Parameters[KarbusAvailableParameters.Result] != KarbusProtocolManager.KARBUS_OK) {
                    return false;
                }

                // The whole byte stream is decoded, with no fixed offset or length, unlike the
                // device header.
                var tmpData = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
                var tmpName = Encoding.UTF8.GetString(tmpData);

                // Cuts at the first NUL, so zero padding after the serial is dropped. An empty
                // array gives an empty string and still returns true.
                SerialNumber = tmpName.Split('\x00')[0];

                return true;
            } catch {
                SerialNumber = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// The `as` cast yields null instead of throwing when the parameter is not a Version, and
        /// the method then returns false with a null output. A default Version is set only when the
        /// lookup itself throws.
        /// </summary>
        internal static bool GetMcuFirmwareVersionResponse(KarbusResponce response, out Version McuFirmwareVersion ) {
            try {
                McuFirmwareVersion = response.Parameters[KarbusAvailableParameters.FirmwareVersion] as Version;

                return McuFirmwareVersion != null;
            }
            catch {
                McuFirmwareVersion = new Version();
                return false;
            }
        }

        /// <summary>
        /// Table converter for "Get_Micro_Fw". The firmware version may be null here, but the
        /// result cast throws if Result is not a boxed int.
        /// </summary>
        private static EventArgs GetMcuFirmwareVersionResponse(KarbusResponce response) {
            var FirmwareVersion = response.Parameters[KarbusAvailableParameters.FirmwareVersion] as Version;
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new GetFirmwareVersionCompletedEventArgs(Result, FirmwareVersion);
        }

        /// <summary>
        /// Unboxing must match the stored type exactly: a threshold stored as a boxed int instead
        /// of UInt16 throws, and Factorize then returns EventArgs.Empty.
        /// </summary>
        private static EventArgs GetMcuThreshold(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var thr = (UInt16)response.Parameters[KarbusAvailableParameters.UShortValue];
            return new GetValueCompleteddEventArgs<UInt16>(Result, response.TagID, thr);
        }

        private static EventArgs SetMcuThreshold(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            return new SetParameterCompletedEventArgs(Result);
        }

        /// <summary>
        /// The value is unboxed as int and then converted to LedValue. Any int passes, even one
        /// without a named LedValue member.
        /// </summary>
        private static EventArgs GetLed(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var led = (int)response.Parameters[KarbusAvailableParameters.IntValue];
            return new GetValueCompleteddEventArgs<LedValue>(Result, response.TagID, (LedValue)led);
        }

        private static EventArgs SetLed(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            return new SetParameterCompletedEventArgs(Result);
        }

        /// <summary>
        /// The result code, DSP id, parameter id and float value must all be present with these
        /// exact boxed types. The response's TagID is carried over unchanged.
        /// </summary>
        private static EventArgs GetParameterResponse(KarbusResponce response) {

            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var DspId = (int)response.Parameters[KarbusAvailableParameters.DspID];
            var ParameterId = (int)response.Parameters[KarbusAvailableParameters.ParameterID];
            var FloatValue = (float)response.Parameters[KarbusAvailableParameters.FloatValue];
            var TagId = response.TagID;

            return new ParamValueEventArgs(Result, DspId, ParameterId, FloatValue, TagId);
        }

        private static EventArgs GetParameterInfoResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var DspId = (int)response.Parameters[KarbusAvailableParameters.DspID];
            var ParameterId = (int)response.Parameters[KarbusAvailableParameters.ParameterID];
            var Type = (int)response.Parameters[KarbusAvailableParameters.Type];
            var SubType = (int)response.Parameters[KarbusAvailableParameters.SubType];
            var TagId = response.TagID;

            return new GetParamInfoEventArgs(Result, DspId, ParameterId, Type, SubType, TagId);
        }

        private static EventArgs SetParameterInfoResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var DspId = (int)response.Parameters[KarbusAvailableParameters.DspID];
            var ParameterId = (int)response.Parameters[KarbusAvailableParameters.ParameterID];
            var Type = (int)response.Parameters[KarbusAvailableParameters.Type];
            var SubType = (int)response.Parameters[KarbusAvailableParameters.SubType];

            return new SetParamInfoEventArgs(Result, DspId, ParameterId, Type, SubType);
        }

        /// <summary>
        /// The parameter id is reported as a curve id and the int value as the number of entries in
        /// the curve.
        /// </summary>
        private static EventArgs SetParameterLightResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var CurveId = (int)response.Parameters[KarbusAvailableParameters.ParameterID];
            var NbEntries = (int)response.Parameters[KarbusAvailableParameters.IntValue];

            return new LoadCompressorCurveCompletedEventArgs(Result, CurveId, NbEntries);
        }

        private static EventArgs GetPresetNameResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];
            var Name = (String)response.Parameters[KarbusAvailableParameters.Name];

            return new PresetNameLoadedEventArgs(Result, PresetId, Name);
        }

        private static EventArgs LoadPresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            return new PresetLoadedSavedEventArgs(Result, PresetId);
        }

        private static EventArgs SavePresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            return new PresetLoadedSavedEventArgs(Result, PresetId);
        }

        /// <summary>
        /// The changed flag is passed on as an int, not a bool.
        /// </summary>
        private static EventArgs GetAnythingChangedResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var IsChanged = (int)response.Parameters[KarbusAvailableParameters.IsAnyThingChanged];

            return new GetAnythingChangedEvetArgs(Result, IsChanged);
        }

        private static EventArgs SetParameterResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var DspId = (int)response.Parameters[KarbusAvailableParameters.DspID];
            var ParameterId = (int)response.Parameters[KarbusAvailableParameters.ParameterID];
            var FloatValue = (float)response.Parameters[KarbusAvailableParameters.FloatValue];
            var TagId = response.TagID;

            return new ParamValueEventArgs(Result, DspId, ParameterId, FloatValue, TagId);
        }

        private static EventArgs GetV1000ModeResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var Mode = (int)response.Parameters[KarbusAvailableParameters.Mode];

            return new GetV1000ModeCompletedEventArgs(Result, Mode);
        }

        private static EventArgs SetV1000ModeResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var Mode = (int)response.Parameters[KarbusAvailableParameters.Mode];

            return new SetV1000ModeCompletedEventArgs(Result, Mode);
        }

        private static EventArgs SetV1000DelayResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var intValue = (int[])response.Parameters[KarbusAvailableParameters.IntValue];

            return new SetParameterCompletedEventArgs(Result);
        }

        /// <summary>
        /// The delay parameter must be an int array with at least two elements; a shorter array
        /// throws IndexOutOfRangeException, which becomes EventArgs.Empty.
        /// </summary>
        private static EventArgs GetV1000DelayResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var intValue = (int[])response.Parameters[KarbusAvailableParameters.IntValue];

            return new GetV1000DelayCompletedEventArgs(Result, intValue[0], intValue[1]);
        }

        /// <summary>
        /// Get and set of the V1000 preset id both produce PresetLoadedSavedEventArgs, the same
        /// type used for loading and saving presets.
        /// </summary>
        private static EventArgs GetV1000PresetIdResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var IntValue = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            return new PresetLoadedSavedEventArgs(Result, IntValue);
        }

        private static EventArgs SetV1000PresetIdResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetNb = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            return new PresetLoadedSavedEventArgs(Result, PresetNb);
        }

        /// <summary>
        /// Here the block address is unboxed as UInt16, while the write converter below reads it as
        /// int. The stored type has to match whichever cast applies.
        /// </summary>
        private static EventArgs EEPReadBlkResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var BlockId = (UInt16)response.Parameters[KarbusAvailableParameters.Address];
            var Size = (Int32)response.Parameters[KarbusAvailableParameters.Size];
            var inData = (Byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];

            // MemoryStream over a byte array uses that array as its buffer and cannot grow. A null
            // array throws ArgumentNullException, which becomes EventArgs.Empty.
            return new ReadDataBlockEventArgs(Result, Size, BlockId, new MemoryStream(inData));
        }

        /// <summary>
        /// A write acknowledgement is reported with the same ReadDataBlockEventArgs type as a read,
        /// carrying whatever bytes the response holds.
        /// </summary>
        private static EventArgs EEPWriteBlkResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var BlockId = (int)response.Parameters[KarbusAvailableParameters.Address];
            var Size = (Int32)response.Parameters[KarbusAvailableParameters.Size];
            var inData = (Byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];


            return new ReadDataBlockEventArgs(Result, Size, BlockId, new MemoryStream(inData));
        }

        private static EventArgs ExportPresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetID = (int)response.Parameters[KarbusAvailableParameters.PresetID];
            var Path = (string)response.Parameters[KarbusAvailableParameters.FilePath];
            // The exported data arrives as a list of chunks; `as` yields null if the parameter is
            // another type, and the ForEach below then throws.
            var receivedData = response.Parameters[KarbusAvailableParameters.BytesDataStream] as List<byte[]>;
            var exportedData = new List<byte>();

            // Joins the chunks in list order into one buffer; e.g. chunks {1,2} and {3} give
            // {1,2,3}.
            receivedData.ForEach(x => exportedData.AddRange(x));

            return new ExportPresetCompletedEventArgs(Result, exportedData, Path);
        }

        private static EventArgs ImportPresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            // The import result carries no file path, so an empty string is passed in its place.
            return new ImportPresetCompletedEventArgs(Result, string.Empty, PresetId);
        }

        private static EventArgs GetFwVersionResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var Version = (Version)response.Parameters[KarbusAvailableParameters.FirmwareVersion];

            return new GetFirmwareVersionCompletedEventArgs(Result, Version);
        }

        private static EventArgs SetLcdOnResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            return new SetParameterCompletedEventArgs(Result);
        }

        private static EventArgs SetLcdOffResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new SetParameterCompletedEventArgs(Result);
        }

        private static EventArgs SetLcdAutoPowerOffResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new SetParameterCompletedEventArgs(Result);
        }

        private static EventArgs UpdateMicroFirmwareResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new SetParameterCompletedEventArgs(Result);
        }

        private static EventArgs UpdateDspFirmwareResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new SetParameterCompletedEventArgs(Result);
        }

        /// <summary>
        /// The resource update is reported through the preset event-args type, carrying the preset
        /// id from the response.
        /// </summary>
        private static EventArgs UpdateResourceResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];

            return new PresetLoadedSavedEventArgs(Result, PresetId);
        }

        private static EventArgs SetPresetValidResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];
            // Setting validity reports 0 as the validity value; only the check below carries a
            // value from the device.
            return new PresetValidityCompletedEventArgs(Result, PresetId, 0);
        }

        private static EventArgs CheckPresetValidityResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var PresetId = (int)response.Parameters[KarbusAvailableParameters.PresetID];
            var ValiditySet = (int)response.Parameters[KarbusAvailableParameters.ValiditySet];
            return new PresetValidityCompletedEventArgs(Result, PresetId, ValiditySet);
        }

        /// <summary>
        /// Every parameter read here must be present with its exact type; one wrong cast turns the
        /// whole discovery result into EventArgs.Empty.
        /// </summary>
        private static EventArgs DiscoveryResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var Type = (int)response.Parameters[KarbusAvailableParameters.Type];
            var Name = (string)response.Parameters[KarbusAvailableParameters.Name];
            var ID = (int)response.Parameters[KarbusAvailableParameters.BoardID];
            var McuVersion = (Version)response.Parameters[KarbusAvailableParameters.FirmwareVersion];
            var DspVersion = (Version)response.Parameters[KarbusAvailableParameters.DspFirmwareVersion];
            var Serial = (string)response.Parameters[KarbusAvailableParameters.SerialNumber];


            return new DiscoveryEventArgs(Result, Name, Type, McuVersion, DspVersion, Serial);
        }

        /// <summary>
        /// Needs at least two bytes in the data stream; fewer throws, and Factorize returns
        /// EventArgs.Empty.
        /// </summary>
        private static EventArgs ReadAdcResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var busType = (byte)response.Parameters[KarbusAvailableParameters.Type];
            var busAddress = (byte)response.Parameters[KarbusAvailableParameters.Address];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];

            // Big-endian: byte 0 is the high byte. E.g. bytes 0x35 and 0xA7 give 0x35A7.
            var data = (ushort)((value[0] << 8) | value[1]);

            // The channel is bits 12 to 14; bit 15 is discarded. For 0x35A7 the channel is 3.
            int channel = (data >> 12) & 0x7;
            // Keeps the low 12 bits, so the value ranges from 0 to 4095; 0x35A7 gives 0x5A7, which
            // is 1447.
            data &= 0xfff;

            return new AdcReadCompletedEventArgs(Result, channel, data);
        }

        /// <summary>
        /// Shared by the flash-control commands: only the result code is read, and the message
        /// records the command name and TagID for logging or display.
        /// </summary>
        private static EventArgs NotNeedProcessResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];

            return new NotNeedToBeProcessEventArgs(Result, string.Format("Command {0} ID {1} dont need to be processed", response.Command, response.TagID));
        }

        /// <summary>
        /// Here the size must be a boxed UInt16 and the address a boxed byte, unlike the Int32 size
        /// used by the flash dump.
        /// </summary>
        private static EventArgs LcdReadResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var busAddress = (byte)response.Parameters[KarbusAvailableParameters.Address];
            var byteCount = (UInt16)response.Parameters[KarbusAvailableParameters.Size];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];

            return new ReadDataBlockEventArgs(Result, byteCount, busAddress, new MemoryStream(value));
        }

        /// <summary>
        /// The count is stored as a byte and widened to int for the event args.
        /// </summary>
        private static EventArgs GetFactoryPresetCountResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var Count = (byte)response.Parameters[KarbusAvailableParameters.Count];

            return new GetValueCompleteddEventArgs<int>(Result, response.TagID, Count);
        }

        /// <summary>
        /// The header, attribute, configuration, write and read converters for presets all have the
        /// same shape: the raw bytes plus a preset id read from the Address parameter, which must
        /// be a boxed byte.
        /// </summary>
        private static EventArgs ReadPresetHeaderResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }

        private static EventArgs ReadPresetAttributeResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }

        private static EventArgs ReadOuptuConfigurationResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }

        /// <summary>
        /// No address is read; the preset id is fixed at 0.
        /// </summary>
        private static EventArgs ReadKPotConfigurationResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];

            return new ExportFactoryPresetCompletedEventArgs(Result, 0, value);
        }

        private static EventArgs WriteKPotConfigurationResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }

        /// <summary>
        /// The dump has no block address, so 0 is passed; the size must be a boxed Int32.
        /// </summary>
        private static EventArgs FlashDumpResponse(KarbusResponce response) { 
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var byteCount = (Int32)response.Parameters[KarbusAvailableParameters.Size];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];

            return new ReadDataBlockEventArgs(Result, byteCount, 0, new MemoryStream(value));
        }

        private static EventArgs WritePresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }

        private static EventArgs ReadPresetResponse(KarbusResponce response) {
            var Result = (int)response.Parameters[KarbusAvailableParameters.Result];
            var value = (byte[])response.Parameters[KarbusAvailableParameters.BytesDataStream];
            var PresetId = (byte)response.Parameters[KarbusAvailableParameters.Address];

            return new ExportFactoryPresetCompletedEventArgs(Result, PresetId, value);
        }
    }
}
