/*
 * Turns a reply frame from a device into a ZalsaraResponce whose Parameters dictionary holds the
 * board id, a result code and command-specific values. The static constructor maps each command
 * string to one private converter. Convert picks that converter by the command of the message
 * ZalsaraParser last sent, or by a request's command, then copies the sent TagID and builds event
 * args through KarbusEventArgsFactory. Most converters check the frame with
 * CheckPayLoadValidityHelper and, when it fails, report result 1 with fallback values instead of
 * reading the reply. Many take addresses, preset ids and written data from the parser's sent frame
 * or sent message rather than from the reply, so they all lean on that shared static parser state.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Core.Framework.Services.Events;


namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Static holder of the command names, the command-to-converter table and the converters. Every
    /// converter has the same shape: a byte array in, a new ZalsaraResponce out, with Command set
    /// to the matching constant so the response names the command it answers.
    /// </summary>
    public static class ByteToProtocolConverter
    {
        /// <summary>
        /// Command names serve both as dictionary keys in the static constructor and as the Command
        /// value stamped on each response. The default string comparer of Dictionary is ordinal and
        /// case-sensitive, so a value here has to match, character for character, the Command
        /// string the sending side stores in its message; changing one value changes the lookup
        /// key.
        /// </summary>
        public const string SET_PARAMETER_COMMAND = "Set_Parameter";
        public const string GET_PARAMETER_COMMAND = "Get_Parameter";
        public const string GET_PARAMETER_INFO_COMMAND = "Get_Parameter_Info";
        public const string SET_PARAMETER_INFO_COMMAND = "Set_Parameter_Info";
        public const string SET_PARAMETER_LIGHT_COMMAND = "Set_Parameter_Light";
        public const string GET_PRESET_NAME_COMMAND = "Get_Preset_Name";
        public const string LOAD_PRESET_COMMAND = "Load_Preset";
        public const string SAVE_PRESET_COMMAND = "Save_Preset";
        public const string GET_ANYTHING_CHANGED_COMMAND = "Get_Anything_Changed";
        public const string EXPORT_PRESET_COMMAND = "Export_Preset";
        public const string IMPORT_PRESET_COMMAND = "Import_Preset";
        public const string CHECK_PRESET_VALIDITY_COMMAND = "Check_Preset_Validity";
        public const string SET_PRESET_VALID_COMMAND = "Set_Preset_Valid";
        public const string GET_MICRO_FW_COMMAND = "Get_Micro_Fw";
        public const string UPDATE_FW_MCU_COMMAND = "Update_Micro_Fw";
        public const string UPDATE_FW_DSP_COMMAND = "Update_Dsp_Fw";

        public const string UPDATE_RESOURCE_COMMAND = "Update_Resources";
        public const string MICRO_REBOOT_COMMAND = "Micro_Reboot_Command";
        public const string MICRO_GET_THR_COMMAND = "Micro_Get_Thr_Command";
        public const string MICRO_SET_THR_COMMAND = "Micro_Set_Thr_Command";
        public const string DISCOVERY_COMMAND = "Discovery_Command";
        public const string LED_SET_COMMAND = "Led_Set_Command";
        public const string LED_GET_COMMAND = "Led_Get_Command";
        public const string EEP_READ_BLK_COMMAND = "EEP_ReadBlk";
        public const string EEP_WRITE_BLK_COMMAND = "EEP_WriteBlk";
        public const string EEP_WRITE_COMMAND = "EEP_Write";
        public const string EEP2_READ_BLK_COMMAND = "EEP2_ReadBlk";
        public const string EEP2_WRITE_BLK_COMMAND = "EEP2_WriteBlk";
        public const string GET_V1000_MODE_COMMAND = "Get_V1000_Mode";
        public const string SET_V1000_MODE_COMMAND = "Set_V1000_Mode";
        public const string SET_V1000_PRESET_COMMAND = "Set_V1000_PresetId";
        public const string GET_V1000_PRESET_COMMAND = "Get_V1000_PresetId";
        public const string SET_V1000_DELAY_COMMAND = "Set_V1000_Delay";
        public const string GET_V1000_DELAY_COMMAND = "Get_V1000_Delay";
        public const string PROGRAM_FLASH_AREA_COMMAND = "Progam_Flash_Data";
        public const string DUMP_FLASH_AREA_COMMAND = "Dump_Flash_Data";
        public const string SELECT_FLASH_AREA_COMMAND = "Select_Flash_Area";
        public const string ERASE_FLASH_AREA_COMMAND = "Erase_Flash_Area";
        public const string READBLK_FLASH_COMMAND = "ReadBlk_Flash";
        public const string SET_LCD_ON_COMMAND = "Set_Lcd_On";
        public const string SET_LCD_OFF_COMMAND = "Set_Lcd_Off";
        public const string SET_LCD_AUTO_DIM_COMMAND = "Set_Lcd_Autodim";
        public const string LCD_WRITE_REG_COMMAND = "LCD_WRITE_REG";
        public const string LCD_READ_REG_COMMAND = "LCD_READ_REG";
        public const string PRESET_WRITE_HEADER_COMMAND = "Preset_Write_Header";
        public const string PRESET_READ_HEADER_COMMAND = "Preset_Read_Header";
        public const string PRESET_WRITE_ATTRIBUTE_COMMAND = "Preset_Write_Attribute";
        public const string PRESET_READ_ATTRIBUTE_COMMAND = "Preset_Read_Attribute";
        public const string PRESET_WRITE_PAYLOAD_COMMAND = "Preset_Write_PayLoad";
        public const string PRESET_READ_PAYLOAD_COMMAND = "Preset_Read_PayLoad";
        public const string PRESET_WRITE_CONFIGURATION_COMMAND = "Preset_Write_Configuration";
        public const string PRESET_READ_CONFIGURATION_COMMAND = "Preset_Read_Configuration";
        public const string PRESET_WRITE_COMMAND = "Preset_Write";
        public const string PRESET_READ_COMMAND = "Preset_Read";
        public const string PRESET_LOAD_COMMAND = "Preset_Load";
        public const string PRESET_GET_COUNT_COMMAND = "Preset_Get_Count";
        public const string KPOT_WRITE_CONFIGURATION_COMMAND = "KPot_Write_Configuration";
        public const string KPOT_READ_CONFIGURATION_COMMAND = "KPot_Read_Configuration";

        /// <summary>
        /// ADC command names, registered at the end of the static constructor and answered by the
        /// two ADC converters at the bottom of the class.
        /// </summary>
        public const string ADC_WRITE_COMMAND = "AdcWriteCommand";
        public const string ADC_READ_COMMAND = "AdcReadCommand";

        // Error codes
        public const int RS485_PROTOCOL_ERROR = 1;
        /// <summary>
        /// Converters write the literals 0 and 1 as the Result parameter, which line up with these
        /// two values; only Micro_Version uses the constant by name. Any nonzero status byte from a
        /// device collapses to 1, so callers cannot tell one failure code from another.
        /// </summary>
        public const int RS485_PROTOCOL_OK = 0;

        /// <summary>
        /// Command-to-converter table, filled once by the static constructor and only read
        /// afterwards, by both Convert overloads. The runtime runs the static constructor before
        /// the first access to the class, so Convert never sees this field null.
        /// </summary>
        private static Dictionary<string, Func<byte[], ZalsaraResponce>> m_ProtocolConverters = null;

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a key that is already present. A repeated
        /// command name here would therefore fail the type initializer, and every later use of the
        /// class would throw TypeInitializationException.
        /// </summary>
        static ByteToProtocolConverter()
        {
            // Only commands added below can be converted. A Command string with no entry makes the
            // dictionary indexer in Convert throw KeyNotFoundException before any converter runs.
            m_ProtocolConverters = new Dictionary<string, Func<byte[], ZalsaraResponce>>();
            // Each converter reads ZalsaraParser's current Tx and Rx state as well as the frame
            // passed in. A converter must therefore run before the parser sends the next message.
            m_ProtocolConverters.Add(EEP_READ_BLK_COMMAND, ProtocolManager_ResultCommand_EEP_ReadBlk);
            m_ProtocolConverters.Add(EEP_WRITE_BLK_COMMAND, ProtocolManager_ResultCommand_EEP_WriteBlk);
            m_ProtocolConverters.Add(EEP_WRITE_COMMAND, ProtocolManager_ResultCommand_EEP_Write);
            m_ProtocolConverters.Add(EEP2_READ_BLK_COMMAND, ProtocolManager_ResultCommand_EEP2_ReadBlk);
            m_ProtocolConverters.Add(EEP2_WRITE_BLK_COMMAND, ProtocolManager_ResultCommand_EEP2_WriteBlk);
            m_ProtocolConverters.Add(SET_PARAMETER_COMMAND, ProtocolManager_ResultCommand_DSP_SetParameter);
            m_ProtocolConverters.Add(GET_PARAMETER_COMMAND, ProtocolManager_ResultCommand_DSP_GetParameter);
            m_ProtocolConverters.Add(GET_PARAMETER_INFO_COMMAND, ProtocolManager_ResultCommand_DSP_GetParameterInfo);
            m_ProtocolConverters.Add(SET_PARAMETER_INFO_COMMAND, ProtocolManager_ResultCommand_DSP_SetParameterInfo);
            m_ProtocolConverters.Add(SET_PARAMETER_LIGHT_COMMAND, ProtocolManager_ResultCommand_DSP_SetParameterLight);
            m_ProtocolConverters.Add(GET_V1000_MODE_COMMAND, ProtocolManager_ResultCommand_V1000_GetMode);
            m_ProtocolConverters.Add(SET_V1000_MODE_COMMAND, ProtocolManager_ResultCommand_V1000_SetMode);
            m_ProtocolConverters.Add(SET_V1000_PRESET_COMMAND, ProtocolManager_ResultCommand_V1000_SetPreset);
            m_ProtocolConverters.Add(GET_V1000_PRESET_COMMAND, ProtocolManager_ResultCommand_V1000_GetPreset);
            m_ProtocolConverters.Add(SET_V1000_DELAY_COMMAND, ProtocolManager_ResultCommand_V1000_SetDelay);
            m_ProtocolConverters.Add(GET_V1000_DELAY_COMMAND, ProtocolManager_ResultCommand_V1000_GetDelay);
            m_ProtocolConverters.Add(GET_PRESET_NAME_COMMAND, ProtocolManager_ResultCommand_Micro_GetPresetName);
            m_ProtocolConverters.Add(LOAD_PRESET_COMMAND, ProtocolManager_ResultCommand_Micro_LoadPreset);
            m_ProtocolConverters.Add(SAVE_PRESET_COMMAND, ProtocolManager_ResultCommand_Micro_SavePreset);
            m_ProtocolConverters.Add(GET_ANYTHING_CHANGED_COMMAND, ProtocolManager_ResultCommand_Micro_GetAnythingChanged);
            m_ProtocolConverters.Add(CHECK_PRESET_VALIDITY_COMMAND, ProtocolManager_ResultCommand_Micro_CheckPresetValidity);
            m_ProtocolConverters.Add(SET_PRESET_VALID_COMMAND, ProtocolManager_ResultCommand_Micro_SetPresetValidity);
            m_ProtocolConverters.Add(GET_MICRO_FW_COMMAND, ProtocolManager_ResultCommand_Micro_Version);
            m_ProtocolConverters.Add(KPOT_READ_CONFIGURATION_COMMAND, ProtocolManager_ResultCommand_Micro_KPotReadConfig);
            m_ProtocolConverters.Add(KPOT_WRITE_CONFIGURATION_COMMAND, ProtocolManager_ResultCommand_Micro_KPotWriteConfig);
            m_ProtocolConverters.Add(MICRO_REBOOT_COMMAND, ProtocolManager_ResultCommand_Micro_Reboot);
            m_ProtocolConverters.Add(MICRO_SET_THR_COMMAND, ProtocolManager_ResultCommand_Micro_SetThreshold);
            m_ProtocolConverters.Add(MICRO_GET_THR_COMMAND, ProtocolManager_ResultCommand_Micro_GetThreshold);
            m_ProtocolConverters.Add(LED_GET_COMMAND, ProtocolManager_ResultCommand_Micro_GetLed);
            m_ProtocolConverters.Add(LED_SET_COMMAND, ProtocolManager_ResultCommand_Micro_SetLed);
            // Flash converters read area, address and size from the sent frame. Only the dump and
            // block-read converters copy data out of the reply.
            m_ProtocolConverters.Add(DUMP_FLASH_AREA_COMMAND, ProtocolManager_ResultCommand_FLASH_Dump);
            m_ProtocolConverters.Add(SELECT_FLASH_AREA_COMMAND, ProtocolManager_ResultCommand_FLASH_Select);
            m_ProtocolConverters.Add(ERASE_FLASH_AREA_COMMAND, ProtocolManager_ResultCommand_FLASH_Erase);
            m_ProtocolConverters.Add(PROGRAM_FLASH_AREA_COMMAND, ProtocolManager_ResultCommand_FLASH_Program);
            m_ProtocolConverters.Add(READBLK_FLASH_COMMAND, ProtocolManager_ResultCommand_FLASH_ReadBlk);
            m_ProtocolConverters.Add(SET_LCD_ON_COMMAND, ProtocolManager_ResultCommand_LCD_On);
            m_ProtocolConverters.Add(SET_LCD_OFF_COMMAND, ProtocolManager_ResultCommand_LCD_Off);
            m_ProtocolConverters.Add(SET_LCD_AUTO_DIM_COMMAND, ProtocolManager_ResultCommand_LCD_Dim);
            m_ProtocolConverters.Add(LCD_READ_REG_COMMAND, ProtocolManager_ResultCommand_LCD_Read);
            m_ProtocolConverters.Add(LCD_WRITE_REG_COMMAND, ProtocolManager_ResultCommand_LCD_Write);
            // Preset header, attribute, payload, configuration and whole-preset converters take
            // the preset index from the sent message's Address parameter, which has to be boxed as
            // a byte.
            m_ProtocolConverters.Add(PRESET_WRITE_HEADER_COMMAND, ProtocolManager_ResultCommand_Preset_WriteHeader);
            m_ProtocolConverters.Add(PRESET_READ_HEADER_COMMAND, ProtocolManager_ResultCommand_Preset_ReadHeader);

            m_ProtocolConverters.Add(PRESET_WRITE_ATTRIBUTE_COMMAND, ProtocolManager_ResultCommand_Preset_WriteAttribute);
            m_ProtocolConverters.Add(PRESET_READ_ATTRIBUTE_COMMAND, ProtocolManager_ResultCommand_Preset_ReadAttribute);

            m_ProtocolConverters.Add(PRESET_READ_PAYLOAD_COMMAND, ProtocolManager_ResultCommand_Preset_ReadPayLoad);
            m_ProtocolConverters.Add(PRESET_WRITE_PAYLOAD_COMMAND, ProtocolManager_ResultCommand_Preset_WritePayLoad);

            m_ProtocolConverters.Add(PRESET_READ_CONFIGURATION_COMMAND, ProtocolManager_ResultCommand_Preset_ReadConfiguration);
            m_ProtocolConverters.Add(PRESET_WRITE_CONFIGURATION_COMMAND, ProtocolManager_ResultCommand_Preset_WriteConfiguration);

            m_ProtocolConverters.Add(PRESET_WRITE_COMMAND, ProtocolManager_ResultCommand_Preset_Write);
            m_ProtocolConverters.Add(PRESET_READ_COMMAND, ProtocolManager_ResultCommand_Preset_Read);

            m_ProtocolConverters.Add(PRESET_LOAD_COMMAND, ProtocolManager_ResultCommand_Preset_Load);
            m_ProtocolConverters.Add(PRESET_GET_COUNT_COMMAND, ProtocolManager_ResultCommand_Preset_GetCount);

            m_ProtocolConverters.Add(ADC_WRITE_COMMAND, ProtocolManager_ResultCommand_ADC_Write);
            m_ProtocolConverters.Add(ADC_READ_COMMAND, ProtocolManager_ResultCommand_ADC_Read);
        }

        /// <summary>
        /// Main entry point: the converter is chosen from ZalsaraParser.TxMessage, so this overload
        /// must be called for the reply to the message most recently sent.
        /// </summary>
        public static ConnectionResponse Convert(byte[] payLoad)
        {
            // The indexer throws KeyNotFoundException when TxMessage.Command has no registered
            // converter. It would throw NullReferenceException if no message has been sent yet and
            // TxMessage is null.
            ZalsaraResponce resp = m_ProtocolConverters[ZalsaraParser.TxMessage.Command](payLoad);
            // The TagID comes from the sent message, because the reply frame carries none. This
            // lets the caller pair the response with the request that produced it.
            resp.TagID = ZalsaraParser.TxMessage.TagID;
            // If the factory throws, the exception is swallowed and Args becomes EventArgs.Empty.
            // The response is still returned, with its Parameters filled in.
            try { resp.Args = KarbusEventArgsFactory.Factorize(resp); }
            catch { resp.Args = EventArgs.Empty; }
            return resp;
        }

        /// <summary>
        /// Overload that picks the converter from the given request. The converter bodies still
        /// read ZalsaraParser.TxData and TxMessage, so results agree only when request is the
        /// message the parser last sent.
        /// </summary>
        public static ConnectionResponse Convert(byte[] payLoad, ConnectionRequest request)
        {
            ZalsaraResponce resp = m_ProtocolConverters[request.Command](payLoad);
            // The TagID is taken from the parser's sent message, not from request, even though
            // request chose the converter.
            resp.TagID = ZalsaraParser.TxMessage.TagID;
            // Unlike the one-argument overload, there is no try block here: an exception from the
            // factory reaches the caller and no response is returned.
            resp.Args = KarbusEventArgsFactory.Factorize(resp);
            return resp;
        }

        /// <summary>
        /// Frame check shared by the converters: true only when the array is non-null, non-empty,
        /// starts with 0x02 and ends with 0x04. For example, { 0x02, ..., 0x04 } passes, while {
        /// 0x02, ..., 0x05 } and null both fail. Length is not checked beyond this, so a two-byte
        /// frame { 0x02, 0x04 } passes here and then throws IndexOutOfRangeException in any
        /// converter that reads byte 6.
        /// </summary>
        static private bool CheckPayLoadValidityHelper(byte[] payload)
        {
            // Count() is the LINQ extension; on an array it gives the same value as Length.
            if (payload != null && payload.Count() > 0)
            {
                // Only the two ends of the frame are tested: no length field, checksum or board id
                // is compared with the request.
                if (payload[0] == 0x02 && payload[payload.Length - 1] == 0x04)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Reports the board id, a result and the firmware version read from the reply. The board
        /// id comes from ZalsaraParser.BoardDest whether or not the frame is valid.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_Version(byte[] payLoad)
        {
            ZalsaraResponce resp = new ZalsaraResponce();
            // The parameterless Version is 0.0, which is what the response carries when the frame
            // fails the check.
            Version vers = new Version();
            int res = 0;
            int bNo = ZalsaraParser.BoardDest;
            // This converter allocates Parameters itself before adding to it.
            resp.Parameters = new System.Collections.Generic.Dictionary<string, object>();
            resp.Command = ByteToProtocolConverter.GET_MICRO_FW_COMMAND;

           if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // Byte 6 is the major number and byte 7 the minor. For example, bytes 1 and 3 give
                // version 1.3.
                vers = new Version(payLoad[6], payLoad[7]);
                res = 0;
            }
            else
            {
                res = RS485_PROTOCOL_ERROR;
            }
            resp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            resp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            resp.Parameters.Add(ZalsaraAvailableParameters.FirmwareVersion, vers);
            return resp;
        }

        /// <summary>
        /// Reads a preset name from the reply. On a bad frame it makes up a name from the preset
        /// number that was sent, so the response always carries a Name.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_GetPresetName(byte[] payLoad)
        {
            ZalsaraResponce resp = new ZalsaraResponce();
            string presetName;
            int result;
            // The preset number is byte 6 of the sent frame. It is reported in both branches, so
            // the response matches the request even when the reply is unusable.
            int presetNo = ZalsaraParser.TxData[6];
            resp.Command = GET_PRESET_NAME_COMMAND;
            presetNo = ZalsaraParser.TxData[6];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // The board id here is taken from byte 1 of the reply, not from
                // ZalsaraParser.BoardDest as most converters do.
                int bNo = payLoad[1];
                // The name length is the big-endian 16-bit field in bytes 3 and 4, minus 2. For
                // example, 0x00 and 0x0C give 12 - 2 = 10 name bytes, read from index 6 through
                // 15.
                int len = ((payLoad[3] << 8) & 0xFF00 | (payLoad[4] & 0xFF)) - 2;
                byte[] name = new byte[len];
                // Array.Copy throws when the length field is below 2, giving a negative len, or
                // when 6 + len runs past the end of the frame. With a length field of exactly 2
                // the name is the empty string.
                Array.Copy(payLoad, 6, name, 0, len);
                // Encoding.ASCII turns any byte above 0x7F into '?', and zero bytes stay in the
                // string as NUL characters.
                presetName = System.Text.Encoding.ASCII.GetString(name);
                result = 0;
                resp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
                resp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
                resp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetNo);
                resp.Parameters.Add(ZalsaraAvailableParameters.Name, presetName);
            }
            else
            {
                int bNo = ZalsaraParser.TxData[1];
                // Fallback name: preset 3 becomes "Preset 3". Result is still set to 1 so callers
                // can tell it did not come from the device.
                presetName = string.Format("Preset {0}", presetNo);
                result = 1;
                resp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
                resp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
                resp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetNo);
                resp.Parameters.Add(ZalsaraAvailableParameters.Name, presetName);
            }
            return resp;
        }

        /// <summary>
        /// Acknowledges a load-preset request. The preset id echoed is byte 6 of the sent frame;
        /// the board id comes from reply byte 1 on a valid frame and from sent byte 1 otherwise.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_LoadPreset(byte[] payLoad)
        {
            ZalsaraResponce resp = new ZalsaraResponce();
            int bNo;
            int result;
            int presetID = ZalsaraParser.TxData[6];
            resp.Command = LOAD_PRESET_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = payLoad[1];
                // Byte 6 of the reply is a status byte: 0 means success, and any other value, such
                // as 2 or 0xFF, becomes result 1.
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            resp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            resp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetID);
            resp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return resp;
        }

        /// <summary>
        /// Same layout and rules as the load-preset converter: the preset id comes from sent byte
        /// 6, the board id from reply byte 1 when valid, and the status byte from reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_SavePreset(byte[] payLoad)
        {
            ZalsaraResponce resp = new ZalsaraResponce();
            int bNo;
            int result;
            int presetID = ZalsaraParser.TxData[6];
            resp.Command = SAVE_PRESET_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = payLoad[1];
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            resp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            resp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetID);
            resp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return resp;
        }

        /// <summary>
        /// Reports whether anything changed on the board. The raw byte 6 of the reply is passed on
        /// unchanged as IsAnyThingChanged, with 0 on a bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_GetAnythingChanged(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, result;
            int nochanges;
            rsp.Command = GET_ANYTHING_CHANGED_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
                // Not collapsed to 0 or 1 like the status bytes elsewhere, so any value 0 to 255
                // can reach the event args.
                nochanges = payLoad[6];
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
                nochanges = 0;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.IsAnyThingChanged, nochanges);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Reports whether the preset given in byte 6 of the sent frame is valid. Result means only
        /// that the frame was well formed; validity is a separate flag.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_CheckPresetValidity(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, result;
            int validity;
            int presetId = (int)ZalsaraParser.TxData[6];

            rsp.Command = CHECK_PRESET_VALIDITY_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // A reply with byte 6 = 5 gives ValiditySet 1 and Result 0. A bad frame gives
                // ValiditySet 0 and Result 1.
                validity = payLoad[6] == 0 ? 0 : 1;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                validity = 0;
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.ValiditySet, validity);
            rsp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetId);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Acknowledges marking a preset valid. Result follows the status byte in reply byte 6, and
        /// the preset id is echoed from sent byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_SetPresetValidity(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, result;
            int presetId = (int)ZalsaraParser.TxData[6];

            rsp.Command = SET_PRESET_VALID_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetId);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a KPot configuration write. The written bytes are taken from the sent
        /// message's BytesDataStream parameter, so that parameter must be present or the dictionary
        /// indexer throws KeyNotFoundException.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_KPotWriteConfig(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            rsp.Command = KPOT_WRITE_CONFIGURATION_COMMAND;
            int result, bNo;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            // The configuration written is echoed, at address 0, as its event args read them.
            rsp.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream]);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Address, (byte)0);
            return rsp;
        }

        /// <summary>
        /// Reads a 32-byte KPot configuration. The buffer stays all zeros unless the frame is valid
        /// and the status byte is 0.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_KPotReadConfig(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int result, bNo;
            byte[] bytedump = new byte[32];
            rsp.Command = KPOT_READ_CONFIGURATION_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad))
            {
                result = payLoad[6] == 0 ? 0 : 1;
                // Data starts at index 7, after the status byte at 6, so a successful reply must
                // be at least 39 bytes long for the 32-byte copy.
                if (result == 0)
                    Array.Copy(payLoad, 7, bytedump, 0, 32);
                bNo = ZalsaraParser.BoardDest;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            rsp.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, bytedump);
            return rsp;
        }

        /// <summary>
        /// Reboot acknowledgement: the reply is not examined at all and Result is always 0. The
        /// board id comes from byte 1 of the sent frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_Reboot(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int result = 0;
            int bNo = ZalsaraParser.TxData[1];
            rsp.Command = MICRO_REBOOT_COMMAND;
            // Blocks the calling thread for 100 ms before returning. Convert, and whatever called
            // it, waits that long on every reboot reply.
            System.Threading.Thread.Sleep(100);
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Reads a 16-bit threshold from the reply, reported as a boxed ushort under UShortValue.
        /// It stays 0 on a bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_GetThreshold(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int result, bNo;
            ushort thr = 0;
            rsp.Command = MICRO_GET_THR_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // Big-endian: bytes 0x03 and 0xE8 give 0x03E8 = 1000.
                thr = (ushort)((payLoad[6] << 8) | payLoad[7]);
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.UShortValue, thr);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a threshold write. Result follows the status byte in reply byte 6, and the
        /// value sent is copied straight from the sent message's UShortValue parameter.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_SetThreshold(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            rsp.Command = MICRO_SET_THR_COMMAND;
            int result, bNo;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.PresetID, ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.UShortValue]);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Reads the LED state as the raw reply byte 6, reported under IntValue. It is 0 on a bad
        /// frame, which cannot be told apart from a state of 0 without checking Result.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_GetLed(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int result, bNo;
            int led = 0;
            rsp.Command = LED_GET_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                led = (int)payLoad[6];
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.IntValue, led);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Acknowledges an LED write. No status byte is read, so any frame that passes the check
        /// counts as success.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Micro_SetLed(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            rsp.Command = LED_SET_COMMAND;
            int result, bNo;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return rsp;
        }

        /// <summary>
        /// Reads an EEPROM block. Its size and start address come from the sent frame, its data
        /// from the reply.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_EEP_ReadBlk(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            // Lunghezza/Dimensione del blocco richiesto dalla command EEP Read
            byte size = ZalsaraParser.TxData[9];
            // The buffer length is byte 9 of the sent frame, so its range is 0 to 255 bytes, and
            // it is left all zeros on a bad frame.
            byte[] readData = new byte[size];
            // Big-endian address from sent bytes 7 and 8. For example, 0x01 and 0x20 give 0x0120 =
            // 288.
            ushort addr = (ushort)(((ZalsaraParser.TxData[7] << 8) & 0xFFFF) | (ZalsaraParser.TxData[8] & 0xFF));
            rsp.Command = EEP_READ_BLK_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            int res, bNo;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // Copies RxDataLen - 8 bytes from index 6. For example, with 16 bytes requested
                // and RxDataLen 24, exactly 16 bytes fill the buffer. A larger RxDataLen makes
                // Array.Copy throw ArgumentException, and a smaller one leaves zeros at the end.
                Array.Copy(payLoad, 6, readData, 0, (ZalsaraParser.RxDataLen - 8));
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            // Size is boxed as an int here. The EEP2 and flash block reads box it as a byte, so
            // code that unboxes Size must match the command.
            rsp.Parameters.Add(ZalsaraAvailableParameters.Size, (int)size);
            rsp.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, readData);
            return rsp;
        }

        /// <summary>
        /// Acknowledges an EEPROM block write, echoing the address and data from the sent message
        /// rather than from the reply.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_EEP_WriteBlk(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            // The unbox needs Address to have been stored as a ushort; a boxed int or byte throws
            // InvalidCastException. The value is then widened and reported as an int.
            int addr = (ushort)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] writeData = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            rsp.Command = EEP_WRITE_BLK_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            int bNo, res;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                res = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            // Size is the length of the data that was sent. A null BytesDataStream would throw
            // NullReferenceException here.
            rsp.Parameters.Add(ZalsaraAvailableParameters.Size, writeData.Length);
            rsp.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, writeData);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a single-byte EEPROM write. Only BoardID and Result are reported.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_EEP_Write(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            // Both unboxes must match the stored types exactly, a ushort address and a single byte
            // of data, or InvalidCastException is thrown before the reply is looked at.
            ushort addr = (ushort)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte writeData = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            rsp.Command = EEP_WRITE_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            int bNo, res;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                res = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            return rsp;
        }

        /// <summary>
        /// Reads a block from the second EEPROM, with the same size, address and copy rules as the
        /// first-EEPROM block read.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_EEP2_ReadBlk(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            // Lunghezza/Dimensione del blocco richiesto dalla command EEP Read
            byte size = ZalsaraParser.TxData[9];
            byte[] readData = new byte[size];
            ushort addr = (ushort)(((ZalsaraParser.TxData[7] << 8) & 0xFFFF) | (ZalsaraParser.TxData[8] & 0xFF));
            rsp.Command = EEP2_READ_BLK_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            int res, bNo;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // The copy length is the received data length minus 8, while the buffer size comes
                // from the request. The reply carries no result byte: payLoad[6] is the first data
                // byte, so a valid frame is a success.
                Array.Copy(payLoad, 6, readData, 0, (ZalsaraParser.RxDataLen - 8));
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            // Size is boxed as a byte here, not an int as in EEP_ReadBlk.
            rsp.Parameters.Add(ZalsaraAvailableParameters.Size, size);
            rsp.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, readData);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a block write to the second EEPROM. Result follows the status byte in reply
        /// byte 6, and nothing from the sent message is echoed.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_EEP2_WriteBlk(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, res;
            rsp.Command = EEP2_WRITE_BLK_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                res = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a DSP parameter write. The reply supplies only the status byte; DSP,
        /// parameter id and value are all taken from the sent frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_DSP_SetParameter(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, res;
            byte[] par;
            float value;
            // Byte 2 of the sent frame equal to 135 maps to DSP id 0, and any other value maps to
            // 1. The same test appears in every DSP converter.
            int dsp = ZalsaraParser.TxData[2] == 135 ? 0 : 1;
            int pid = ZalsaraParser.TxData[6];
            rsp.Command = SET_PARAMETER_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // The reported float is the one sent, rebuilt from sent bytes 7 to 10 through
                // Utility.UIntByteToFloat, not read back from the device.
                par = new byte[4] { ZalsaraParser.TxData[7], ZalsaraParser.TxData[8], ZalsaraParser.TxData[9], ZalsaraParser.TxData[10] };
                value = Utility.UIntByteToFloat(par);
                res = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                // NaN marks a bad frame, so listeners can spot it in the value even without
                // checking Result.
                value = Single.NaN;
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.DspID, dsp);
            rsp.Parameters.Add(ZalsaraAvailableParameters.ParameterID, pid);
            rsp.Parameters.Add(ZalsaraAvailableParameters.FloatValue, value);
            return rsp;
        }


        /// <summary>
        /// Reads a DSP parameter's float value from the reply. The DSP and parameter ids are echoed
        /// from the sent frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_DSP_GetParameter(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            rsp.Command = GET_PARAMETER_COMMAND;
            int res, bNo;
            int pid = ZalsaraParser.TxData[6];
            int dsp = ZalsaraParser.TxData[2] == 135 ? 0 : 1;
            float value;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // The four value bytes are read from ZalsaraParser.RxData, not from the payLoad
                // argument. The value therefore comes from whatever frame RxData holds at this
                // moment, while only the validity check uses payLoad.
                byte[] par = new byte[4] { ZalsaraParser.RxData[6], ZalsaraParser.RxData[7], ZalsaraParser.RxData[8], ZalsaraParser.RxData[9] };
                value = Utility.UIntByteToFloat(par);
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
                value = Single.NaN;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.DspID, dsp);
            rsp.Parameters.Add(ZalsaraAvailableParameters.ParameterID, pid);
            rsp.Parameters.Add(ZalsaraAvailableParameters.FloatValue, value);
            return rsp;
        }

        /// <summary>
        /// Reads a DSP parameter's type and subtype, bytes 6 and 7 of ZalsaraParser.RxData, and
        /// echoes the DSP and parameter ids from the sent frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_DSP_GetParameterInfo(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, res;
            int pid = ZalsaraParser.TxData[6];
            int type, subType;
            int dsp = ZalsaraParser.TxData[2] == 135 ? 0 : 1;
            rsp.Command = GET_PARAMETER_INFO_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                type = ZalsaraParser.RxData[6];
                subType = ZalsaraParser.RxData[7];
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                // Int32.MinValue marks a missing type or subtype, since a real one read from a
                // single byte is always between 0 and 255.
                type = Int32.MinValue;
                subType = Int32.MinValue;
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.DspID, dsp);
            rsp.Parameters.Add(ZalsaraAvailableParameters.ParameterID, pid);
            rsp.Parameters.Add(ZalsaraAvailableParameters.SubType, subType);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            return rsp;
        }

        /// <summary>
        /// Acknowledges setting a parameter's type and subtype. On success it echoes the values
        /// sent in bytes 7 and 8; on a bad frame it reports Int32.MinValue for both.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_DSP_SetParameterInfo(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, res;
            int pid = ZalsaraParser.TxData[6];
            int type = ZalsaraParser.TxData[7];
            int subType = ZalsaraParser.TxData[8];
            int dsp = ZalsaraParser.TxData[2] == 135 ? 0 : 1;
            rsp.Command = SET_PARAMETER_INFO_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // Both values are read again from the same sent bytes, so on success they equal
                // what was assigned above.
                type = ZalsaraParser.TxData[7];
                subType = ZalsaraParser.TxData[8];
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                type = Int32.MinValue;
                subType = Int32.MinValue;
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.DspID, dsp);
            rsp.Parameters.Add(ZalsaraAvailableParameters.ParameterID, pid);
            rsp.Parameters.Add(ZalsaraAvailableParameters.SubType, subType);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            return rsp;
        }

        /// <summary>
        /// Acknowledges a light-weight parameter write. The value reported under IntValue is sent
        /// byte 7, in the range 0 to 255, and no status byte is read from the reply.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_DSP_SetParameterLight(byte[] payLoad)
        {
            ZalsaraResponce rsp = new ZalsaraResponce();
            int bNo, res;
            int pid = ZalsaraParser.TxData[6];
            int value = ZalsaraParser.TxData[7];
            int dsp = ZalsaraParser.TxData[2] == 135 ? 0 : 1;
            rsp.Command = SET_PARAMETER_LIGHT_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                res = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                res = 1;
            }
            rsp.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            rsp.Parameters.Add(ZalsaraAvailableParameters.Result, res);
            rsp.Parameters.Add(ZalsaraAvailableParameters.DspID, dsp);
            rsp.Parameters.Add(ZalsaraAvailableParameters.IntValue, value);
            return rsp;
        }

        /// <summary>
        /// Reads the mode as raw reply byte 6, 0 to 255, with Int32.MinValue as the marker for a
        /// bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_GetMode(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = GET_V1000_MODE_COMMAND;
            int bNo, result;
            int value;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
                value = payLoad[6];
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
                value = Int32.MinValue;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Mode, value);
            return x;
        }

        /// <summary>
        /// Acknowledges a mode change by reporting reply byte 6 as the mode. No separate status
        /// byte is checked, so Result is 0 for any valid frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_SetMode(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = SET_V1000_MODE_COMMAND;
            int bNo, result;
            int value;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
                value = payLoad[6];
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
                value = Int32.MinValue;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Mode, value);
            return x;
        }

        /// <summary>
        /// Acknowledges a preset selection. The preset id is echoed from sent byte 6, and Result
        /// follows the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_SetPreset(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            int presetId = ZalsaraParser.TxData[6];
            x.Command = SET_V1000_PRESET_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetId);
            return x;
        }

        /// <summary>
        /// Reads the current preset id from the reply.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_GetPreset(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = GET_V1000_PRESET_COMMAND;
            int bNo, result;
            // This starting value, the id that was sent, is what a bad frame reports, alongside
            // Result 1.
            int presetId = ZalsaraParser.TxData[6];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                // The reply carries only the preset id, at byte 6.
                presetId = payLoad[6];
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetId);
            return x;
        }

        /// <summary>
        /// Acknowledges a delay write, echoing the two delays from the sent frame as an int array {
        /// top, bottom }. Both are 0 on a bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_SetDelay(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = SET_V1000_DELAY_COMMAND;
            int bNo, result, dtop, dbottom;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
                // Big-endian 16-bit values from the sent frame: top from bytes 6 and 7, bottom
                // from bytes 8 and 9. For example, 0x00 0x64 0x01 0x2C gives { 100, 300 }.
                dtop = (ZalsaraParser.TxData[6] << 8) & 0xFF00;
                dtop |= ZalsaraParser.TxData[7] & 0xFF;
                dbottom = (ZalsaraParser.TxData[8] << 8) & 0xFF00;
                dbottom |= ZalsaraParser.TxData[9] & 0xFF;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                dtop = 0;
                dbottom = 0;
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.IntValue, new int[] { dtop, dbottom });
            return x;
        }

        /// <summary>
        /// Reads the two delays from the reply and reports them under IntValue as an int array {
        /// top, bottom }, or { 0, 0 } with Result 1 on a bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_V1000_GetDelay(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = GET_V1000_DELAY_COMMAND;
            int bNo, result;
            int dtop, dbottom;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
                // Each delay is a big-endian 16-bit value: top from bytes 6 and 7, bottom from
                // bytes 8 and 9. For example, 0x01 and 0xF4 give 500.
                dtop = (UInt16)((payLoad[6] << 8) & 0xFF00 | (payLoad[7] & 0xFF));
                dbottom = (UInt16)((payLoad[8] << 8) & 0xFF00 | (payLoad[9] & 0xFF));

            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                dtop = 0;
                dbottom = 0;
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.IntValue, new int[] { dtop, dbottom });
            return x;
        }

        /// <summary>
        /// Reads a flash dump into a fixed 128-byte buffer. Size is always reported as 128,
        /// whatever the reply length.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_FLASH_Dump(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo;
            int result;
            // The buffer stays zero-filled on a bad frame and past the copied bytes when the reply
            // is short.
            byte[] undump = new byte[128];

            x.Command = DUMP_FLASH_AREA_COMMAND;

            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
                // Copies RxDataLen - 8 bytes from index 6. An RxDataLen above 136 gives more than
                // 128 bytes, and Array.Copy throws ArgumentException.
                Array.Copy(payLoad, 6, undump, 0, ZalsaraParser.RxDataLen - 8);
            }
            else
            {
                // Unlike most converters, the board id comes from ZalsaraParser.BoardDest even on
                // a bad frame.
                bNo = ZalsaraParser.BoardDest;
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Size, (int)128);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, (byte[])undump);

            return x;
        }

        /// <summary>
        /// Acknowledges a flash-area erase, echoing the area number from sent byte 6 as a boxed
        /// byte under Address.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_FLASH_Erase(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo;
            int result;
            byte whichArea = ZalsaraParser.TxData[6];

            x.Command = ERASE_FLASH_AREA_COMMAND;

            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, whichArea);

            return x;
        }

        /// <summary>
        /// Acknowledges a flash-area selection, with the same layout as the erase acknowledgement:
        /// area number from sent byte 6, result from reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_FLASH_Select(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo;
            int result;
            byte whichArea = ZalsaraParser.TxData[6];

            x.Command = SELECT_FLASH_AREA_COMMAND;

            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, whichArea);

            return x;
        }

        /// <summary>
        /// Acknowledges a flash program step. Only BoardID and Result are reported; Result follows
        /// the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_FLASH_Program(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = PROGRAM_FLASH_AREA_COMMAND;
            int bNo, result;

            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return x;
        }

        /// <summary>
        /// Reads a flash block. Size comes from sent byte 9 and the start address from sent bytes 7
        /// and 8, big-endian, as in the EEPROM block read; the same RxDataLen - 8 copy rule
        /// applies.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_FLASH_ReadBlk(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo;
            int result;
            byte size = ZalsaraParser.TxData[9];
            byte[] readData = new byte[size];
            ushort addr = (ushort)(((ZalsaraParser.TxData[7] << 8) & 0xFFFF) | (ZalsaraParser.TxData[8] & 0xFF));
            x.Command = READBLK_FLASH_COMMAND;
            // Controlli di integrita' del pacchetto di risposta !!!
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // The copied block starts at index 6: payLoad[6] is the first data byte, not a
                // result code, so a valid frame is a success.
                Array.Copy(payLoad, 6, readData, 0, (ZalsaraParser.RxDataLen - 8));
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            // Size is boxed as a byte, matching EEP2_ReadBlk but not EEP_ReadBlk.
            x.Parameters.Add(ZalsaraAvailableParameters.Size, size);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, readData);
            return x;
        }

        /// <summary>
        /// LCD on acknowledgement. There is no status byte, so any frame passing the check means
        /// success.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_LCD_On(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = SET_LCD_ON_COMMAND;
            int bNo, result;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return x;
        }

        /// <summary>
        /// LCD off acknowledgement, the same as LCD on apart from the command name.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_LCD_Off(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            x.Command = SET_LCD_OFF_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return x;
        }

        /// <summary>
        /// Auto-dim acknowledgement, following the same pattern as the other LCD switches.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_LCD_Dim(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = SET_LCD_AUTO_DIM_COMMAND;
            int bNo, result;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return x;
        }

        /// <summary>
        /// LCD register write acknowledgement. The register and value are not echoed, only BoardID
        /// and Result.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_LCD_Write(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = LCD_WRITE_REG_COMMAND;
            int bNo, result;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            return x;
        }

        /// <summary>
        /// Reads an LCD register dump, reversing the byte order of each three-byte group. The
        /// register address is echoed from sent byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_LCD_Read(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte regAddress = ZalsaraParser.TxData[6];
            byte[] undump = null;
            ushort size = 0;
            x.Command = LCD_READ_REG_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                x.Command = LCD_READ_REG_COMMAND;
                // Big-endian length from reply bytes 3 and 4. For example, 0x03 and 0xC1 give 961.
                size = (ushort)(((UInt16)payLoad[3] << 8) | payLoad[4]);
                // The buffer holds size - 1 bytes. Since size is promoted to int, a length field
                // of 0 gives -1, and the array creation throws OverflowException.
                undump = new byte[size - 1];
                // Always 320 groups of three bytes, 960 in total, whatever the length field says.
                // The buffer needs size - 1 of at least 960, and the reply at least 966 bytes, or
                // IndexOutOfRangeException is thrown.
                for (int i = 0; i < 320; i++)
                {
                    // Reply bytes a, b, c at 6, 7, 8 land in the buffer as c, b, a at 0, 1, 2; the
                    // next group starts at reply index 9.
                    undump[(i * 3) + 2] = payLoad[6 + (i * 3)];
                    undump[(i * 3) + 1] = payLoad[7 + (i * 3)];
                    undump[(i * 3)] = payLoad[8 + (i * 3)];
                }
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, regAddress);
            // On a bad frame Size is a boxed ushort 0 and BytesDataStream is null, so readers must
            // check Result before using the data.
            x.Parameters.Add(ZalsaraAvailableParameters.Size, size);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, undump);
            return x;
        }

        /// <summary>
        /// Reads a preset's 64-byte header. The preset index is echoed from the sent message.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_ReadHeader(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte[] header = new byte[64];
            x.Command = PRESET_READ_HEADER_COMMAND;
            // The unbox needs the sent message's Address to be stored as a byte; any other boxed
            // type throws InvalidCastException before the reply is looked at.
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // The 64 bytes start after the status byte at 6, so the reply must be at least 71
                // bytes. The copy happens even when the status is nonzero, so a failed read can
                // still carry data.
                Array.Copy(payLoad, 7, header, 0, 64);
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, header);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Acknowledges a preset header write, echoing the header bytes and the preset index from
        /// the sent message.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_WriteHeader(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = PRESET_WRITE_HEADER_COMMAND;
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] header = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, header);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Reads a preset's attribute block with the same layout as the header read: 64 bytes from
        /// index 7, status at 6, preset index from the sent Address.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_ReadAttribute(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte[] header = new byte[64];
            x.Command = PRESET_READ_ATTRIBUTE_COMMAND;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                Array.Copy(payLoad, 7, header, 0, 64);
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, header);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Acknowledges a preset attribute write, echoing the sent attribute bytes and preset
        /// index. Result follows the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_WriteAttribute(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = PRESET_WRITE_ATTRIBUTE_COMMAND;
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] header = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, header);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Acknowledges a preset payload write, echoing the sent payload bytes and preset index.
        /// Result follows the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_WritePayLoad(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = PRESET_WRITE_PAYLOAD_COMMAND;
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] header = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, header);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Reads a preset payload of 255 bytes. Unlike the other preset reads, it does not report
        /// the preset index under Address.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_ReadPayLoad(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte[] payload = new byte[255];
            x.Command = PRESET_READ_PAYLOAD_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // Copies from index 7, so the reply must be at least 262 bytes; the data is kept
                // even with a nonzero status.
                Array.Copy(payLoad, 7, payload, 0, 255);
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, payload);
            return x;
        }

        /// <summary>
        /// Reads a preset's 6-byte configuration, zero-filled on a bad frame.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_ReadConfiguration(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] conf = new byte[6];
            x.Command = PRESET_READ_CONFIGURATION_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // The reply must be at least 13 bytes for the copy from index 7.
                Array.Copy(payLoad, 7, conf, 0, 6);
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, conf);
            return x;
        }

        /// <summary>
        /// Acknowledges a preset configuration write, echoing the sent configuration bytes and
        /// preset index.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_WriteConfiguration(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] conf = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            x.Command = PRESET_WRITE_CONFIGURATION_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, conf);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Acknowledges a whole-preset write, echoing the sent bytes and preset index. Result
        /// follows the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_Write(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            byte[] payload = (byte[])ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.BytesDataStream];
            x.Command = PRESET_WRITE_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, payload);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Reads a whole preset of 0x180 (384) bytes, zero-filled on a bad frame. The preset index
        /// is echoed from the sent Address.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_Read(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte[] payload = new byte[0x180];
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            x.Command = PRESET_READ_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // Copies from index 7, so the reply must be at least 391 bytes; the data is kept
                // even with a nonzero status.
                Array.Copy(payLoad, 7, payload, 0, 0x180);
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            UInt16 dataSize = (UInt16)((payload[5] << 8 | payload[6]));
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, payload);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Acknowledges loading a preset by index, taken from the sent Address parameter and boxed
        /// as a byte.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_Load(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            int bNo, result;
            byte presetIndex = (byte)ZalsaraParser.TxMessage.Parameters[ZalsaraAvailableParameters.Address];
            x.Command = PRESET_LOAD_COMMAND;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, presetIndex);
            return x;
        }

        /// <summary>
        /// Reads the number of stored presets as reply byte 6, boxed as a byte under Count. A bad
        /// frame reports 0.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_Preset_GetCount(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = PRESET_GET_COUNT_COMMAND;
            int bNo, result;
            byte presetCount;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                presetCount = payLoad[6];
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
                presetCount = 0;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Count, presetCount);
            return x;
        }

        /// <summary>
        /// Reads a raw two-byte ADC value. The type and address are echoed from sent bytes 6 and 7.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_ADC_Read(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = ADC_READ_COMMAND;
            byte addr = ZalsaraParser.TxData[7];
            byte type = ZalsaraParser.TxData[6];
            int bNo, result;
            byte[] adcValue;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                // The two bytes are passed on as they are, in reply order, without combining them
                // into a number. A bad frame gives an empty array rather than null.
                adcValue = new byte[] { payLoad[6], payLoad[7] };
                result = 0;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
                adcValue = new byte[] { };
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            x.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            x.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, adcValue);
            return x;
        }

        /// <summary>
        /// Acknowledges an ADC write, echoing the type and address from sent bytes 6 and 7. Result
        /// follows the status byte in reply byte 6.
        /// </summary>
        static private ZalsaraResponce ProtocolManager_ResultCommand_ADC_Write(byte[] payLoad)
        {
            ZalsaraResponce x = new ZalsaraResponce();
            x.Command = ADC_WRITE_COMMAND;
            byte addr = ZalsaraParser.TxData[7];
            byte type = ZalsaraParser.TxData[6];
            int bNo, result;
            if (CheckPayLoadValidityHelper(payLoad) == true)
            {
                bNo = ZalsaraParser.BoardDest;
                result = payLoad[6] == 0 ? 0 : 1;
            }
            else
            {
                bNo = ZalsaraParser.TxData[1];
                result = 1;
            }
            x.Parameters.Add(ZalsaraAvailableParameters.BoardID, bNo);
            x.Parameters.Add(ZalsaraAvailableParameters.Result, result);
            x.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            x.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            return x;
        }
    }
}
