/*
 * Turns a ZalsaraRequest into the byte frame sent to a board. Convert looks up the request's
 * Command string in a table that the static constructor fills once, then runs the matching
 * builder. Each builder reads its arguments from request.Parameters and writes a frame in this
 * order: start byte 0x02, board id, a group byte that selects the command family, a two-byte
 * length, the command byte and its arguments. It then asks ZalsaraParser.CalculateCheckSum for the
 * byte before the closing 0x04. The length counts the command byte plus its arguments, so a frame
 * is normally seven bytes longer than that count. The converter table is the class's only state,
 * and only the static constructor adds to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Framework;
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara
{
    public static class ProtocolToByteConverter
    {
        #region MICRO COMMANDS
        /// <summary>
        /// Command bytes for the micro builders, which place them after group byte 0x80. The same
        /// numeric values come back in the groups below; 0x90 alone appears in six of them. So a
        /// command byte is only meaningful together with the group byte that each builder writes at
        /// position 2.
        /// </summary>
        public const byte MICRO_PARSER_CMD_SET_ID = 0x90;
        public const byte MICRO_PARSER_CMD_GET_ID = 0x91;
        public const byte MICRO_PARSER_CMD_LOAD_PRESET = 0x92;
        public const byte MICRO_PARSER_CMD_SAVE_PRESET = 0x93;
        public const byte MICRO_PARSER_CMD_PROG_MODE = 0x94;
        public const byte MICRO_PARSER_CMD_GET_PRESET_NAME = 0x95;
        public const byte MICRO_PARSER_CMD_CHECK_PRESET_VALID = 0x96;
        public const byte MICRO_PARSER_CMD_SET_PRESET_VALID = 0x97;
        public const byte MICRO_PARSER_CMD_GET_ANYTHING_CHANGED = 0x98;

        public const byte MICRO_PARSER_CMD_SET_MUTE_THR = 0x9A;
        public const byte MICRO_PARSER_CMD_GET_MUTE_THR = 0x9B;

        public const byte MICRO_PARSER_CMD_READ_KPOT_CONFIG = 0x9D;
        public const byte MICRO_PARSER_CMD_WRITE_KPOT_CONFIG = 0x9E;

        public const byte MICRO_PARSER_CMD_SET_LED = 0x9F;
        public const byte MICRO_PARSER_CMD_GET_LED = 0xA0;
        #endregion

        #region DSP COMMANDS
        public const ushort DSP_PARAM_SIZE = 256;

        /// <summary>
        /// Written after group byte 0x87 or 0x86, which DspID chooses. SetParameter and
        /// GetParameter use the float variants 0x97 and 0x98. SetParameterLight uses plain SET_PAR
        /// with a one-byte value instead.
        /// </summary>
        public const byte DSP_PARSER_CMD_SAFELOAD = 0x90;
        public const byte DSP_PARSER_CMD_SET_PAR = 0x92;
        public const byte DSP_PARSER_CMD_GET_PAR = 0x93;
        public const byte DSP_PARSER_CMD_REINIT = 0x94;
        public const byte DSP_PARSER_CMD_SET_PAR_INFO = 0x95;
        public const byte DSP_PARSER_CMD_GET_PAR_INFO = 0x96;
        public const byte DSP_PARSER_CMD_SET_PAR_FLOAT = 0x97;
        public const byte DSP_PARSER_CMD_GET_PAR_FLOAT = 0x98;
      


        #endregion

        #region FLASH COMMANDS
        /// <summary>
        /// Flash builders put these after group byte 0x8B. The flash block read builder writes a
        /// literal command byte that is not listed in this region.
        /// </summary>
        public const byte FLASH_PARSER_CMD_ERASE_AREA = 0x9A;
        public const byte FLASH_PARSER_CMD_SELECT_AREA = 0x9B;
        public const byte FLASH_PARSER_CMD_PROGRAM_DATA = 0x9C;
        public const byte FLASH_PARSER_CMD_DUMP_DATA = 0x9D;
        #endregion

        #region VP1000 COMMANDS
        /// <summary>
        /// The V1000 builders send these after group byte 0x8A. The get commands go out alone, and
        /// the set commands carry one or more argument bytes.
        /// </summary>
        public const byte V1000_PARSER_CMD_SET_MODE = 0x90;
        public const byte V1000_PARSER_CMD_GET_MODE = 0x91;
        public const byte V1000_PARSER_CMD_SET_DELAY = 0x92;
        public const byte V1000_PARSER_CMD_GET_DELAY = 0x93;
        public const byte V1000_PARSER_CMD_SET_PRESET = 0x94;
        public const byte V1000_PARSER_CMD_GET_PRESET = 0x95;
        #endregion

        #region LCD COMMANDS
        /// <summary>
        /// LCD builders send these after group byte 0x81, followed by one mode byte. The register
        /// read and register write builders use the literals 0x87 and 0x82 instead.
        /// </summary>
        public const byte LCD_PARSER_CMD_ON = 0x90;
        public const byte LCD_PARSER_CMD_OFF = 0x91;
        public const byte LCD_PARSER_CMD_FREEZE = 0x92;
        public const byte LCD_PARSER_CMD_SET_DIM = 0x93;
        #endregion

        #region PRESET COMMANDS
        /// <summary>
        /// Preset builders send these after group byte 0x8D. Every command here except
        /// GET_PRESET_COUNT is followed by one address byte, and the write commands add their data
        /// bytes after that address.
        /// </summary>
        public const byte PRESET_PARSER_CMD_WRITE_HEADER = 0x90;
        public const byte PRESET_PARSER_CMD_READ_HEADER = 0x91;
        public const byte PRESET_PARSER_CMD_WRITE_ATTRIBUTE = 0x92;
        public const byte PRESET_PARSER_CMD_READ_ATTRIBUTE = 0x93;
        public const byte PRESET_PARSER_CMD_WRITE_PAYLOAD = 0x94;
        public const byte PRESET_PARSER_CMD_READ_PAYLOAD = 0x95;
        public const byte PRESET_PARSER_CMD_WRITE = 0x96;
        public const byte PRESET_PARSER_CMD_READ = 0x97;
        public const byte PRESET_PARSER_CMD_READ_CONFIGURATION = 0x98;
        public const byte PRESET_PARSER_CMD_WRITE_CONFIGURATION = 0x99;
        public const byte PRESET_PARSER_CMD_LOAD = 0x9A;
        public const byte PRESET_PARSER_CMD_GET_PRESET_COUNT = 0x9B;
        #endregion

        #region EEP2 COMMANDS
        /// <summary>
        /// EEP2 frames use group byte 0x84, the same as the EEP builders, and the same layout. Only
        /// these command bytes set them apart.
        /// </summary>
        public const byte EEP2_PARSER_CMD_READ_BLK = 0x90;
        public const byte EEP2_PARSER_CMD_WRITE_BLK = 0x91;
        #endregion

        #region ZALSARA COMMANDS
        /// <summary>
        /// The EEP builders send READ_BLK and WRITE_BLK after group 0x84. The micro version and
        /// reboot builders send VERSION, RESET and BOOT after group 0x80.
        /// </summary>
        public const byte ZALSARA_PARSER_CMD_VERSION = 0x80;
        public const byte ZALSARA_PARSER_CMD_READ = 0x81;
        public const byte ZALSARA_PARSER_CMD_WRITE = 0x82;
        public const byte ZALSARA_PARSER_CMD_RESET = 0x83;
        public const byte ZALSARA_PARSER_CMD_BOOT = 0x84;
        public const byte ZALSARA_PARSER_CMD_INFO = 0x85;
        public const byte ZALSARA_PARSER_CMD_ENABLE = 0x86;
        public const byte ZALSARA_PARSER_CMD_READ_BLK = 0x87;
        public const byte ZALSARA_PARSER_CMD_WRITE_BLK = 0x88;
        #endregion

        #region MAP - Protocol To Bytes
        /// <summary>
        /// Keys are the command strings carried by ZalsaraRequest.Command. The match is exact and
        /// case-sensitive, so "Preset_Read_PayLoad" and "Preset_Read_Payload" are different keys.
        /// </summary>
        private static Dictionary<string, Func<ZalsaraRequest,byte[]>> m_ProtocolConverters = new Dictionary<string,Func<ZalsaraRequest,byte[]>>();
        /// <summary>
        /// Runs once, before the first use of the class. Dictionary.Add throws on a repeated key,
        /// so adding a command string twice here makes type initialisation fail, and every later
        /// access to the class then throws TypeInitializationException. A new builder is
        /// unreachable through Convert until it gets a line here.
        /// </summary>
        static ProtocolToByteConverter()
        {
            // The EEP and EEP2 pairs build the same frame layouts under group byte 0x84. Only the
            // command byte at position 5 differs between them: 0x87/0x88 for EEP against 0x90/0x91
            // for EEP2.
            m_ProtocolConverters.Add("EEP_ReadBlk", ProtocolManager_Command_EEP_ReadBlk);
            m_ProtocolConverters.Add("EEP_WriteBlk", ProtocolManager_Command_EEP_WriteBlk);
            m_ProtocolConverters.Add("EEP2_ReadBlk", ProtocolManager_Command_EEP2_ReadBlk);
            m_ProtocolConverters.Add("EEP2_WriteBlk", ProtocolManager_Command_EEP2_WriteBlk);

            // Set_Parameter sends a four-byte float with the float command. Set_Parameter_Light
            // sends only the low byte of an int with the plain SET_PAR command, which gives a
            // three-byte shorter frame.
            m_ProtocolConverters.Add("Set_Parameter", ProtocolManager_Command_DSP_SetParameter);
            m_ProtocolConverters.Add("Get_Parameter", ProtocolManager_Command_DSP_GetParameter);
            m_ProtocolConverters.Add("Get_Parameter_Info", ProtocolManager_Command_DSP_GetParameterInfo);
            m_ProtocolConverters.Add("Set_Parameter_Info", ProtocolManager_Command_DSP_SetParameterInfo);
            m_ProtocolConverters.Add("Set_Parameter_Light", ProtocolManager_Command_DSP_SetParameterLight);

            m_ProtocolConverters.Add("Get_V1000_Mode", ProtocolManager_Command_V1000_GetMode);
            m_ProtocolConverters.Add("Set_V1000_Mode", ProtocolManager_Command_V1000_SetMode);
            m_ProtocolConverters.Add("Set_V1000_PresetId", ProtocolManager_Command_V1000_SetPreset);
            m_ProtocolConverters.Add("Get_V1000_PresetId", ProtocolManager_Command_V1000_GetPreset);
            m_ProtocolConverters.Add("Set_V1000_Delay", ProtocolManager_Command_V1000_SetDelay);
            m_ProtocolConverters.Add("Get_V1000_Delay", ProtocolManager_Command_V1000_GetDelay);

            // Get_Micro_Fw and Micro_Reboot_Command go to builders named MICRO, but those builders
            // send ZALSARA_PARSER command bytes under group 0x80. Every other key in this block
            // sends a MICRO_PARSER command.
            m_ProtocolConverters.Add("Get_Preset_Name", ProtocolManager_Command_MICRO_GetPresetName);
            m_ProtocolConverters.Add("Load_Preset", ProtocolManager_Command_MICRO_LoadPreset);
            m_ProtocolConverters.Add("Save_Preset", ProtocolManager_Command_MICRO_SavePreset);
            m_ProtocolConverters.Add("Get_Anything_Changed", ProtocolManager_Command_MICRO_GetAnythingChanged);
            m_ProtocolConverters.Add("Check_Preset_Validity", ProtocolManager_Command_MICRO_CheckPresetValidity);
            m_ProtocolConverters.Add("Set_Preset_Valid", ProtocolManager_Command_MICRO_SetPresetValidity);
            m_ProtocolConverters.Add("Get_Micro_Fw", ProtocolManager_Command_MICRO_Version);
            m_ProtocolConverters.Add("Micro_Reboot_Command", ProtocolManager_Command_MICRO_Reboot);
            m_ProtocolConverters.Add("KPot_Read_Configuration", ProtocolManager_Command_MICRO_ReadKpotConfig);
            m_ProtocolConverters.Add("KPot_Write_Configuration", ProtocolManager_Command_MICRO_WriteKpotConfig);
            m_ProtocolConverters.Add("Micro_Get_Thr_Command", ProtocolManager_Command_MICRO_GetMuteThresHold);
            m_ProtocolConverters.Add("Micro_Set_Thr_Command", ProtocolManager_Command_MICRO_SetMuteThresHold);

            m_ProtocolConverters.Add("Led_Set_Command", ProtocolManager_Command_MICRO_SetLed);
            m_ProtocolConverters.Add("Led_Get_Command", ProtocolManager_Command_MICRO_GetLed);

            m_ProtocolConverters.Add("Dump_Flash_Data", ProtocolManager_Command_FLASH_DumpArea);
            m_ProtocolConverters.Add("Select_Flash_Area", ProtocolManager_Command_FLASH_Select);
            m_ProtocolConverters.Add("Erase_Flash_Area", ProtocolManager_Command_FLASH_Erase);
            m_ProtocolConverters.Add("Progam_Flash_Data", ProtocolManager_Command_FLASH_PrgArea);
            m_ProtocolConverters.Add("ReadBlk_Flash", ProtocolManager_Command_FLASH_ReadBlk);

            // The three LCD mode keys all read a Mode parameter. The two register keys below use a
            // byte Address instead, and the write key also uses a ushort value.
            m_ProtocolConverters.Add("Set_Lcd_On", ProtocolManager_Command_LCD_On);
            m_ProtocolConverters.Add("Set_Lcd_Off", ProtocolManager_Command_LCD_Off);
            m_ProtocolConverters.Add("Set_Lcd_Autodim", ProtocolManager_Command_LCD_Dim);
            m_ProtocolConverters.Add("LCD_READ_REG", ProtocolManager_Command_LCD_Read);
            m_ProtocolConverters.Add("LCD_WRITE_REG", ProtocolManager_Command_LCD_Write);

            m_ProtocolConverters.Add("Preset_Write_Header", ProtocolManager_Command_Preset_WriteHeader);
            m_ProtocolConverters.Add("Preset_Read_Header", ProtocolManager_Command_Preset_ReadHeader);
            m_ProtocolConverters.Add("Preset_Write_Attribute", ProtocolManager_Command_Preset_WriteAttribute);
            m_ProtocolConverters.Add("Preset_Read_Attribute", ProtocolManager_Command_Preset_ReadAttribute);
            m_ProtocolConverters.Add("Preset_Read_PayLoad", ProtocolManager_Command_Preset_ReadPayLoad);
            m_ProtocolConverters.Add("Preset_Write_PayLoad", ProtocolManager_Command_Preset_WritePayLoad);
            m_ProtocolConverters.Add("Preset_Read_Configuration", ProtocolManager_Command_Preset_ReadConfiguration);
            m_ProtocolConverters.Add("Preset_Write_Configuration", ProtocolManager_Command_Preset_WriteConfiguration);
            m_ProtocolConverters.Add("Preset_Write", ProtocolManager_Command_Preset_Write);
            m_ProtocolConverters.Add("Preset_Read", ProtocolManager_Command_Preset_Read);
            m_ProtocolConverters.Add("Preset_Load", ProtocolManager_Command_Preset_Load);
            m_ProtocolConverters.Add("Preset_Get_Count", ProtocolManager_Command_Preset_GetCount);

            // Both ADC keys build frames under group byte 0x85. They take Type and Address as
            // bytes, and the write frame also takes a ushort value.
            m_ProtocolConverters.Add("AdcReadCommand", ProtocolManager_Coomand_ADC_Read);
            m_ProtocolConverters.Add("AdcWriteCommand", ProtocolManager_Command_ADC_Write);
        }
        #endregion

        #region Convert Methods
        /// <summary>
        /// Returns whatever the selected builder returns, which is a new array on each call. An
        /// unknown command makes the dictionary indexer throw KeyNotFoundException, and a null
        /// command makes it throw ArgumentNullException. No builder checks its parameters, so a
        /// missing key or a value of another type surfaces as an exception from inside the builder.
        /// </summary>
        public static byte[] Convert(ZalsaraRequest request)
        {
            return m_ProtocolConverters[request.Command].Invoke(request);
        }
        #endregion

        #region Protocol To Bytes
        /// <summary>
        /// Builds a 12-byte block-read request. Its length of 5 covers the command, a fixed zero
        /// byte, the 16-bit address high byte first, and the byte count. Example: address 0x01A0
        /// and length 32 put 0x01, 0xA0 and 0x20 at bytes 7 to 9.
        /// </summary>
        internal static byte[] ProtocolManager_Command_EEP_ReadBlk(ZalsaraRequest message)
        {
            // Each builder casts a parameter to its own type, so one key can need different value
            // types. Address is taken as ushort here, as int in the flash builders, and as byte in
            // the LCD, preset and ADC builders. The caller must store the type that the chosen
            // builder casts to.
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            ushort address = (ushort)message.Parameters[ZalsaraAvailableParameters.Address];
            byte len = (byte)message.Parameters[ZalsaraAvailableParameters.Len];

            byte[] buf = new byte[12];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x84;
            // Byte 3 is the high byte of the length. It stays zero in every builder except the
            // preset payload write and preset write, whose data can push the length past 255.
            buf[3] = 0x00;

            buf[4] = 0x05;
            buf[5] = ZALSARA_PARSER_CMD_READ_BLK;

            buf[6] = 0x00;
            buf[7] = (byte)(((address) >> 8) & 0xFF);
            buf[8] = (byte)(((address) >> 0) & 0xFF);

            buf[9] = (byte)((len) & 0xFF);

            // The checksum is computed after every byte before it is set, while the checksum slot
            // and the end byte are still 0 in the buffer. A byte changed after this call is not
            // reflected in the checksum, so new fields must be written before it.
            buf[10] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[11] = 0x04;

            return buf;
        }

        /// <summary>
        /// Copies the whole BytesDataStream array after the address. Address must be a ushort and
        /// the data a byte array. A null array throws at Count() before any frame is built.
        /// </summary>
        internal static byte[] ProtocolManager_Command_EEP_WriteBlk(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            ushort address = (ushort)message.Parameters[ZalsaraAvailableParameters.Address];
            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            // The frame size and the length field both come from this payload count. For example,
            // 16 data bytes give a length of 20 and a 27-byte frame.
            byte dataSize = (byte)bytes.Count();
            byte[] buf = new byte[11 + dataSize];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x84;
            buf[index++] = 0x00;

            // The 4 covers the command byte, the fixed zero byte and the two address bytes. The
            // data count comes on top of these.
            buf[index++] = (byte)(4 + dataSize);
            buf[index++] = ZALSARA_PARSER_CMD_WRITE_BLK;


            buf[index++] = 0x00;
            buf[index++] = (byte)(((address) >> 8) & 0xFF);
            buf[index++] = (byte)(((address) >> 0) & 0xFF);

            // After this loop the index is 9 + dataSize. That is exactly the checksum slot, two
            // bytes before the end of the 11 + dataSize array, which is why the two writes below
            // fill the frame exactly.
            for (int i = 0; i < dataSize; i++) buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }
        
        /// <summary>
        /// Same 12-byte layout as EEP_ReadBlk, but with the EEP2 read command. The count comes from
        /// the Size key rather than Len, and it is still cast to byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_EEP2_ReadBlk(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[12];

            ushort address = (ushort)message.Parameters[ZalsaraAvailableParameters.Address];
            byte size = (byte)message.Parameters[ZalsaraAvailableParameters.Size];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x84;
            buf[3] = 0x00;

            buf[4] = 0x05;
            buf[5] = EEP2_PARSER_CMD_READ_BLK;

            buf[6] = 0x00;
            buf[7] = (byte)(((address) >> 8) & 0xFF);
            buf[8] = (byte)(((address) >> 0) & 0xFF);

            buf[9] = (byte)((size) & 0xFF);

            buf[10] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[11] = 0x04;

            return buf;
        }

        /// <summary>
        /// Same layout and index arithmetic as EEP_WriteBlk. Only the command byte at position 5
        /// differs.
        /// </summary>
        internal static byte[] ProtocolManager_Command_EEP2_WriteBlk(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            ushort address = (ushort)message.Parameters[ZalsaraAvailableParameters.Address];
            byte[] bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            byte dataSize = (byte)bytes.Count();
            byte[] buf = new byte[11 + dataSize];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x84;
            buf[index++] = 0x00;

            buf[index++] = (byte)(4 + dataSize);
            buf[index++] = EEP2_PARSER_CMD_WRITE_BLK;

            buf[index++] = 0x00;
            buf[index++] = (byte)(((address) >> 8) & 0xFF);
            buf[index++] = (byte)(((address) >> 0) & 0xFF);

            for (int i = 0; i < dataSize; i++) buf[index++] = bytes[i];
            
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }
        
        /// <summary>
        /// Builds a 13-byte frame: the command, the parameter number, then the four bytes that
        /// Utility.FloatToUIntByte returns, copied in that order. FloatValue must be a float.
        /// ParameterID is an int truncated to its low byte, so 300 is sent as 44.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_SetParameter(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];
            float value = (float)message.Parameters[ZalsaraAvailableParameters.FloatValue];

            byte[] buf = new byte[13];


            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            // DspID 0 selects group byte 0x87 and DspID 1 selects 0x86. Any other value leaves
            // byte 2 at the 0 it had when the array was created. The same choice repeats in every
            // DSP builder below.
            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;

            buf[3] = 0x00;
            buf[4] = 0x06; // Director: Array - > Length
            buf[5] = DSP_PARSER_CMD_SET_PAR_FLOAT;
            buf[6] = (byte)(parameter);

            // Only indexes 0 to 3 of the returned array are used, so it must hold at least four
            // bytes.
            byte[] valueBytes = Utility.FloatToUIntByte(value);
            buf[7] = valueBytes[0];
            buf[8] = valueBytes[1];
            buf[9] = valueBytes[2];
            buf[10] = valueBytes[3];

            buf[11] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[12] = 0x04;
            return buf;
        }

        /// <summary>
        /// Sends a one-byte value with the plain SET_PAR command, making a 10-byte frame. IntValue
        /// is an int, and only its low byte is sent, so 0x1FF goes out as 0xFF.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_SetParameterLight(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];
            int Vi_Value = (int)message.Parameters[ZalsaraAvailableParameters.IntValue];

            byte[] buf = new byte[10];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;

            buf[3] = 0x00;
            buf[4] = 0x03; // Director: Array - > Length
            buf[5] = DSP_PARSER_CMD_SET_PAR;
            buf[6] = (byte)(parameter);
            buf[7] = (byte)Vi_Value;
        
            buf[8] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[9] = 0x04;
            return buf;
        }

        /// <summary>
        /// Parameter, Type and SubType each go out as one byte after SET_PAR_INFO. With the command
        /// that makes a length of 4 and an 11-byte frame. All three must be stored as int.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_SetParameterInfo(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];
            int type = (int)message.Parameters[ZalsaraAvailableParameters.Type];
            int subType = (int)message.Parameters[ZalsaraAvailableParameters.SubType];

            byte[] buf = new byte[11];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;


            buf[3] = 0x00;
            buf[4] = 0x04; // Director: Array - > Length
            buf[5] = DSP_PARSER_CMD_SET_PAR_INFO;
            buf[6] = (byte)(parameter);
            buf[7] = (byte)(type);
            buf[8] = (byte)(subType);

            buf[9] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[10] = 0x04;
            return buf;
        }

        /// <summary>
        /// Asks for a parameter using the float read command GET_PAR_FLOAT. The frame carries only
        /// the parameter number, so the length is 2 and the frame is 9 bytes.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_GetParameter(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];

            byte[] buf = new byte[9];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;

            buf[3] = 0x00;
            buf[4] = 0x02;
            buf[5] = DSP_PARSER_CMD_GET_PAR_FLOAT;
            buf[6] = (byte)(parameter);

            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;
            return buf;
        }

        /// <summary>
        /// Same 9-byte layout as GetParameter, but with the GET_PAR_INFO command. The reply format
        /// is decided by the receiver, not here.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_GetParameterInfo(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];

            byte[] buf = new byte[9];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;

            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = DSP_PARSER_CMD_GET_PAR_INFO;
            buf[6] = (byte)(parameter);

            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;
            return buf;
        }

        /// <summary>
        /// Builds the same 9-byte layout as GetParameterInfo, with GET_PAR_INFO as its command
        /// byte. The Type parameter must still be present as an int, because it is cast here.
        /// </summary>
        internal static byte[] ProtocolManager_Command_DSP_ChangeFilterType(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int dsp = (int)message.Parameters[ZalsaraAvailableParameters.DspID];
            int parameter = (int)message.Parameters[ZalsaraAvailableParameters.ParameterID];
            int type = (int)message.Parameters[ZalsaraAvailableParameters.Type];

            byte[] buf = new byte[9];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;

            if (dsp == 0) // MPU/MINI
                buf[2] = 0x87;
            else if (dsp == 1) //PDSP
                buf[2] = 0x86;

            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = DSP_PARSER_CMD_GET_PAR_INFO;
            buf[6] = (byte)(parameter);

            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;
            return buf;
        }

        /// <summary>
        /// The smallest frame shape: eight bytes, with a length of 1 that holds only the command.
        /// Here the command is ZALSARA_PARSER_CMD_VERSION under group 0x80.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_Version(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = ZALSARA_PARSER_CMD_VERSION;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// PresetID is an int, and only its low byte is sent. The length of 2 counts the command
        /// and that one byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_GetPresetName(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];
            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_GET_PRESET_NAME;
            buf[6] = (byte)(presetId);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Same nine-byte shape as GetPresetName, with the LOAD_PRESET command.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_LoadPreset(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];
            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_LOAD_PRESET;
            buf[6] = (byte)(presetId);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Sends the name one byte per char, followed by a zero byte. So the length is 3 +
        /// name.Length (command, preset id, terminator) and the frame is 10 + name.Length. Example:
        /// the name "Live" gives a length of 7 and a 14-byte frame, with chars at 7 to 10, the zero
        /// at 11, the checksum at 12 and the end byte at 13. A null name throws at name.Length.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_SavePreset(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];
            string name = (string)message.Parameters[ZalsaraAvailableParameters.Name];

            byte[] buf = new byte[10 + name.Length];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = (byte)(3 + name.Length); // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_SAVE_PRESET;
            buf[6] = (byte)(presetId);

            int index = 7;
            foreach (char c in name)
            {
                // The byte cast keeps the low eight bits of each char, so characters above U+00FF
                // lose their high byte.
                buf[index] = (byte)c;
                index += 1;
            }

            // This zero ends the name inside the frame and is counted in the length set above.
            // Removing it would put the checksum one slot early and leave the last array byte
            // unused.
            buf[index++] = 0;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;
            return buf;
        }

        /// <summary>
        /// Eight-byte query carrying only the GET_ANYTHING_CHANGED command.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_GetAnythingChanged(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_GET_ANYTHING_CHANGED;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// The mask gives the same byte as a plain byte cast would: a preset id of 258 goes out as
        /// 2.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_CheckPresetValidity(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];

            byte[] buf = new byte[9];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 2; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_CHECK_PRESET_VALID;
            buf[6] = (byte)(presetId & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;


            return buf;
        }

        /// <summary>
        /// ValiditySet is cast to int and then to byte, so only its low byte is sent. The length of
        /// 3 covers the command, the preset id and that flag.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_SetPresetValidity(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];
            byte valid = (byte)((int)message.Parameters[ZalsaraAvailableParameters.ValiditySet]);
            

            byte[] buf = new byte[10];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 3;
            buf[5] = MICRO_PARSER_CMD_SET_PRESET_VALID;
            buf[6] = (byte)(presetId);
            buf[7] = (byte)(valid);
            
            buf[8] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[9] = 0x04;

            return buf;
        }

        /// <summary>
        /// A Mode of 3 sends ZALSARA_PARSER_CMD_RESET. Every other mode value, 0 included, sends
        /// ZALSARA_PARSER_CMD_BOOT. The mode itself is not placed in the frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_Reboot(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int mode = (int)message.Parameters[ZalsaraAvailableParameters.Mode];

            byte[] buf = new byte[8];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x01;
            if (mode == 3)
                buf[5] = ZALSARA_PARSER_CMD_RESET;
            else
                buf[5] = ZALSARA_PARSER_CMD_BOOT;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Uses a running index instead of fixed positions. The checksum still lands at position 6
        /// and the end byte at 7, as in the other eight-byte queries.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_ReadKpotConfig(ZalsaraRequest message)
        {
            int index = 0;
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            var buf = new byte[8];
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x80;
            buf[index++] = 0x00;
            buf[index++] = 0x01;
            buf[index++] = MICRO_PARSER_CMD_READ_KPOT_CONFIG;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;


            return buf;
        }

        /// <summary>
        /// Copies the configuration bytes straight after the command, with no address. Example: 6
        /// config bytes give a length of 7 and a 14-byte frame, with the data at 6 to 11, the
        /// checksum at 12 and the end byte at 13.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_WriteKpotConfig(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte[] cfg = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            byte[] buf = new byte[8+cfg.Count()];

            int ptr = 0;
            buf[ptr++] = 0x02;
            buf[ptr++] = (byte)boardId;
            buf[ptr++] = 0x80;
            buf[ptr++] = 0x00;
            buf[ptr++] = (byte)(cfg.Count() + 1);
            buf[ptr++] = MICRO_PARSER_CMD_WRITE_KPOT_CONFIG;

            for (int i = 0; i < cfg.Count(); i++)
            {
                buf[ptr++] = cfg[i];
            }

            buf[ptr++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[ptr++] = 0x04;


            return buf;
        }

        /// <summary>
        /// UShortValue must be a ushort. It is sent high byte first, so 0x1234 becomes 0x12 then
        /// 0x34, giving a length of 3 and a 10-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_SetMuteThresHold(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            ushort thr = (ushort)message.Parameters[ZalsaraAvailableParameters.UShortValue];

            byte[] buf = new byte[10];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x03; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_SET_MUTE_THR;
            buf[6] = (byte)((thr & 0xFF00) >> 8);
            buf[7] = (byte)(thr & 0xFF);
            buf[8] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[9] = 0x04;

            return buf;
        }

        /// <summary>
        /// Query counterpart of SetMuteThresHold; it sends only the command in an eight-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_GetMuteThresHold(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_GET_MUTE_THR;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Eight-byte query with only GET_LED.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_GetLed(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = MICRO_PARSER_CMD_GET_LED;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Only the low byte of IntValue is sent, so 0x101 goes out as 0x01.
        /// </summary>
        internal static byte[] ProtocolManager_Command_MICRO_SetLed(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int value = (int)message.Parameters[ZalsaraAvailableParameters.IntValue];

            byte[] buf = new byte[9];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x80;
            buf[3] = 0x00;
            buf[4] = 0x02;
            buf[5] = MICRO_PARSER_CMD_SET_LED;
            buf[6] = (byte)(value);


            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// V1000 frames use group byte 0x8A. The get queries carry only their command and are eight
        /// bytes long.
        /// </summary>
        internal static byte[] ProtocolManager_Command_V1000_GetMode(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 1; // Director: Array - > Length
            buf[5] = V1000_PARSER_CMD_GET_MODE;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Mode is an int, sent as its low byte after SET_MODE.
        /// </summary>
        internal static byte[] ProtocolManager_Command_V1000_SetMode(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int mode = (int)message.Parameters[ZalsaraAvailableParameters.Mode];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 2;
            buf[5] = V1000_PARSER_CMD_SET_MODE;
            buf[6] = (byte)(mode);

            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Sends the low byte of PresetID. The length of 2 counts the command and that byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_V1000_SetPreset(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int presetId = (int)message.Parameters[ZalsaraAvailableParameters.PresetID];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 2;
            buf[5] = V1000_PARSER_CMD_SET_PRESET;
            buf[6] = (byte)(presetId);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        internal static byte[] ProtocolManager_Command_V1000_GetPreset(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 1;
            buf[5] = V1000_PARSER_CMD_GET_PRESET;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Under the same key, this builder expects an int array, where other builders expect a
        /// single int. The array needs at least two entries. Each entry is narrowed to ushort and
        /// sent high byte first, the first entry before the second. Example: {1500, 20} gives bytes
        /// 6 to 9 = 0x05, 0xDC, 0x00, 0x14, with a length of 5 and a 12-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_V1000_SetDelay(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int[] ms = (int[])message.Parameters[ZalsaraAvailableParameters.IntValue];

            ushort cMs = (ushort)ms[0];
            ushort gMs = (ushort)ms[1];

            byte[] buf = new byte[12];
            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 0x05;
            buf[5] = V1000_PARSER_CMD_SET_DELAY;

            buf[6] = (byte)((((cMs) >> 8) & 0xFF));
            buf[7] = (byte)(((cMs) >> 0) & 0xFF);

            buf[8] = (byte)((((gMs) >> 8) & 0xFF));
            buf[9] = (byte)(((gMs) >> 0) & 0xFF);

            buf[10] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[11] = 0x04;

            return buf;
        }

        internal static byte[] ProtocolManager_Command_V1000_GetDelay(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8A;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = V1000_PARSER_CMD_GET_DELAY;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Address is an int here, and only its low byte is sent, so 0x1234 selects area byte 0x34.
        /// </summary>
        internal static byte[] ProtocolManager_Command_FLASH_Select(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int address = (int)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8B;
            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = FLASH_PARSER_CMD_SELECT_AREA;
            buf[6] = (byte)(address & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Same layout as Select, with ERASE_AREA as the command. Both take a single area byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_FLASH_Erase(ZalsaraRequest message)
        {

            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int address = (int)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8B;
            buf[3] = 0x00;
            buf[4] = 0x02; // Director: Array - > Length
            buf[5] = FLASH_PARSER_CMD_ERASE_AREA;
            buf[6] = (byte)(address & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Copies all of BytesDataStream after PROGRAM_DATA, with no address byte in the frame.
        /// Example: 64 bytes give a length of 65 and a 72-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_FLASH_PrgArea(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            byte[] buf = new byte[8 + bytes.Count()];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8B;
            buf[3] = 0x00;
            buf[4] = (byte)(1 + bytes.Count());// Director: Array - > Length
            buf[5] = FLASH_PARSER_CMD_PROGRAM_DATA;


            int index = 6;
            for (int i = 0; i < bytes.Count(); i++)
                buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Eight-byte query with only DUMP_DATA and no area or address.
        /// </summary>
        internal static byte[] ProtocolManager_Command_FLASH_DumpArea(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte[] buf = new byte[8];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8B;
            buf[3] = 0x00;
            buf[4] = 0x01; // Director: Array - > Length
            buf[5] = FLASH_PARSER_CMD_DUMP_DATA;
            buf[6] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[7] = 0x04;

            return buf;
        }

        /// <summary>
        /// Same 12-byte read layout as EEP_ReadBlk, but under group 0x8B. Address and Size are
        /// taken as int and then narrowed: the address keeps its low 16 bits and the size its low
        /// byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_FLASH_ReadBlk(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            var address = (ushort)(int)message.Parameters[ZalsaraAvailableParameters.Address];
            var len = (byte)(int)message.Parameters[ZalsaraAvailableParameters.Size];

            byte[] buf = new byte[12];

            buf[0] = 0x02;
            buf[1] = (byte)boardId;
            buf[2] = 0x8B;
            buf[3] = 0x00;
            buf[4] = 0x05;
            // The command byte is written as a literal; it is the same value as
            // ZALSARA_PARSER_CMD_READ_BLK.
            buf[5] = 0x87;

            buf[6] = 0x00;
            buf[7] = (byte)(((address) >> 8) & 0xFF);
            buf[8] = (byte)(((address) >> 0) & 0xFF);

            buf[9] = (byte)((len) & 0xFF);

            buf[10] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[11] = 0x04;

            return buf;
        }

        /// <summary>
        /// Writes a 16-bit value, high byte first, to the register at Address, which must be a byte
        /// here. The literal command 0x82 equals ZALSARA_PARSER_CMD_WRITE. Example: register 0x10
        /// and value 0x00FF give bytes 6 to 8 = 0x10, 0x00, 0xFF.
        /// </summary>
        internal static byte[] ProtocolManager_Command_LCD_Write(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];
            ushort wordValue = (ushort)message.Parameters[ZalsaraAvailableParameters.UShortValue];

            byte[] buf = new byte[11];

            int index = 0;
            buf[index++] = 0x02;
            // Masking with 0xFF gives the same byte as the plain cast used in most other builders.
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x81;
            buf[index++] = 0x00;
            buf[index++] = 0x04;
            buf[index++] = 0x82;
            buf[index++] = (byte)(address & 0xFF);
            buf[index++] = (byte)(((wordValue) >> 8) & 0xFF);
            buf[index++] = (byte)(((wordValue) >> 0) & 0xFF);

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;
            return buf;
        }

        internal static byte[] ProtocolManager_Command_LCD_Read(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            // Reads one display register. The command byte is a literal; it is the same value as
            // ZALSARA_PARSER_CMD_READ_BLK.
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            // Nine bytes: the length of 2 covers the command and the register byte.
            byte[] buf = new byte[9];
            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x81;
            buf[index++] = 0x00;
            buf[index++] = 0x02;
            buf[index++] = 0x87;
            buf[index++] = (byte)(address & 0xFF);
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Mode is sent as its low byte after the ON command.
        /// </summary>
        internal static byte[] ProtocolManager_Command_LCD_On(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int on = (int)message.Parameters[ZalsaraAvailableParameters.Mode];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)(boardId & 0xFF);
            buf[2] = 0x81;
            buf[3] = 0x00;
            buf[4] = 0x02;
            buf[5] = LCD_PARSER_CMD_ON;
            buf[6] = (byte)(on & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// This builder also reads Mode and sends it after OFF, so the key must be present even to
        /// switch the display off.
        /// </summary>
        internal static byte[] ProtocolManager_Command_LCD_Off(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int on = (int)message.Parameters[ZalsaraAvailableParameters.Mode];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)(boardId & 0xFF);
            buf[2] = 0x81;


            buf[3] = 0x00;
            buf[4] = 0x02;
            buf[5] = LCD_PARSER_CMD_OFF;
            buf[6] = (byte)(on & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        /// <summary>
        /// Reached through the Set_Lcd_Autodim key. The low byte of Mode follows SET_DIM.
        /// </summary>
        internal static byte[] ProtocolManager_Command_LCD_Dim(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            int on = (int)message.Parameters[ZalsaraAvailableParameters.Mode];

            byte[] buf = new byte[9];

            buf[0] = 0x02;
            buf[1] = (byte)(boardId & 0xFF);
            buf[2] = 0x81;
            buf[3] = 0x00;
            buf[4] = 0x02;
            buf[5] = LCD_PARSER_CMD_SET_DIM;
            buf[6] = (byte)(on & 0xFF);
            buf[7] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[8] = 0x04;

            return buf;
        }

        #region Preset
        /// <summary>
        /// Address is a byte, and the header bytes follow it directly. The length, 2 plus the data
        /// count, sits in byte 4 only. So 16 header bytes give a length of 18 and a 25-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_WriteHeader(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            var bytesLen = (byte)bytes.Count();
            byte[] buf = new byte[9 + bytesLen];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = (byte)(2 + bytesLen);

            buf[index++] = PRESET_PARSER_CMD_WRITE_HEADER;
            buf[index++] = (byte)(address & 0xFF);

            for (var i = 0; i < bytesLen; i++) buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Every read request in this group is nine bytes: the command plus one address byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_ReadHeader(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];
            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_READ_HEADER;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Same layout as WriteHeader, with WRITE_ATTRIBUTE as the command.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_WriteAttribute(ZalsaraRequest message)
        {

            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            var bytesLen = (byte)bytes.Count();
            byte[] buf = new byte[9 + bytesLen];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = (byte)(2 + bytesLen);

            buf[index++] = PRESET_PARSER_CMD_WRITE_ATTRIBUTE;
            buf[index++] = (byte)(address & 0xFF);

            for (var i = 0; i < bytesLen; i++) buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Nine-byte read with READ_ATTRIBUTE and the address byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_ReadAttribute(ZalsaraRequest message)
        {

            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_READ_ATTRIBUTE;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// bytesLen is a ushort, so data blocks above 255 bytes fit. The frame is 9 + bytesLen
        /// bytes.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_WritePayLoad(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            var bytesLen = (ushort)bytes.Count();
            byte[] buf = new byte[9 + bytesLen];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            // The length, the data count plus 2 for the command and address, is split across both
            // length bytes here. For example, 300 data bytes give 302 (0x012E): 0x01 and then 0x2E.
            buf[index++] = (byte)(((bytesLen + 2) >> 8) & 0xFF);
            buf[index++] = (byte)(((bytesLen + 2) >> 0) & 0xFF);

            buf[index++] = PRESET_PARSER_CMD_WRITE_PAYLOAD;
            buf[index++] = (byte)(address & 0xFF);

            for (var i = 0; i < bytesLen; i++) buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Nine-byte read with READ_PAYLOAD and the address byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_ReadPayLoad(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_READ_PAYLOAD;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Unlike WritePayLoad, this builder keeps the length in byte 4 only: the low byte of the
        /// count plus 2, with byte 3 fixed at 0. Example: 40 bytes give a length of 42 and a
        /// 49-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_WriteConfiguration(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            var bytesLen = (ushort)bytes.Count();
            byte[] buf = new byte[9 + bytesLen];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = (byte)((((bytesLen) >> 0) & 0xFF) + 2);

            buf[index++] = PRESET_PARSER_CMD_WRITE_CONFIGURATION;
            buf[index++] = (byte)(address & 0xFF);

            for (var i = 0; i < bytesLen; i++) buf[index++] = bytes[i];
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }


        /// <summary>
        /// Nine-byte read with READ_CONFIGURATION and the address byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_ReadConfiguration(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_READ_CONFIGURATION;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Sends an address byte followed by all the data bytes, giving a frame of 9 + data count
        /// bytes.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_Write(ZalsaraRequest message)
        {

            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            var bytes = (byte[])message.Parameters[ZalsaraAvailableParameters.BytesDataStream];

            var bytesLen = (ushort)bytes.Count();
            byte[] buf = new byte[9 + bytesLen];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x8D;
            // The data count plus 2 is split across the two length bytes, matching WritePayLoad.
            buf[index++] = (byte)(((bytesLen + 2) >> 8) & 0xFF);
            buf[index++] = (byte)(((bytesLen + 2) >> 0) & 0xFF);

            buf[index++] = PRESET_PARSER_CMD_WRITE;
            buf[index++] = (byte)(address & 0xFF);

            for (var i = 0; i < bytesLen; i++) buf[index++] = bytes[i];

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// Nine-byte read with READ and the address byte.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_Read(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];
            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_READ;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// The address byte is sent after LOAD in the same nine-byte shape as the preset reads.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_Load(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

            byte[] buf = new byte[9];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x02;

            buf[index++] = PRESET_PARSER_CMD_LOAD;
            buf[index++] = address;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;

            return buf;
        }

        /// <summary>
        /// The only preset builder with no address byte, so its length is 1 and its frame 8 bytes.
        /// </summary>
        internal static byte[] ProtocolManager_Command_Preset_GetCount(ZalsaraRequest message)
        {
            int index = 0;
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];

            var buf = new byte[8];
            buf[index++] = 0x02;
            buf[index++] = (byte)boardId;
            buf[index++] = 0x8D;
            buf[index++] = 0x00;
            buf[index++] = 0x01;
            buf[index++] = PRESET_PARSER_CMD_GET_PRESET_COUNT;
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1);
            buf[index++] = 0x04;
            return buf;
        }
        #endregion

        /// <summary>
        /// Group 0x85 with the literal command 0x81, the same value as ZALSARA_PARSER_CMD_READ.
        /// Type and Address must both be bytes. They follow the command in that order, giving a
        /// length of 3 and a 10-byte frame.
        /// </summary>
        internal static byte[] ProtocolManager_Coomand_ADC_Read(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte domain = (byte)message.Parameters[ZalsaraAvailableParameters.Type];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];

         
            byte[] buf = new byte[10];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x85; // Tipo mando= Adc
            buf[index++] = 0x00;
            buf[index++] = 0x03;
            buf[index++] = 0x81;
            buf[index++] = (byte)(domain);
            buf[index++] = (byte)(address);

            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count()-1);
            buf[index++] = 0x04;
            return buf;
        }
        
        /// <summary>
        /// Adds the 16-bit UShortValue, high byte first, after the domain and address bytes. The
        /// command 0x82 equals ZALSARA_PARSER_CMD_WRITE. Example: domain 1, address 4 and value
        /// 0x0200 give bytes 6 to 9 = 0x01, 0x04, 0x02, 0x00.
        /// </summary>
        internal static byte[] ProtocolManager_Command_ADC_Write(ZalsaraRequest message)
        {
            int boardId = (int)message.Parameters[ZalsaraAvailableParameters.BoardID];
            byte domain = (byte)message.Parameters[ZalsaraAvailableParameters.Type];
            byte address = (byte)message.Parameters[ZalsaraAvailableParameters.Address];
            ushort wordValue = (ushort)message.Parameters[ZalsaraAvailableParameters.UShortValue];
         
            byte[] buf = new byte[12];

            int index = 0;
            buf[index++] = 0x02;
            buf[index++] = (byte)(boardId & 0xFF);
            buf[index++] = 0x85; // Tipo mando= Adc
            buf[index++] = 0x00;
            buf[index++] = 0x05;
            buf[index++] = 0x82;
            buf[index++] = (byte)(domain);
            buf[index++] = (byte)(address);
            buf[index++] = (byte)(((wordValue) >> 8) & 0xFF);
            buf[index++] = (byte)(((wordValue) >> 0) & 0xFF);
            
            buf[index++] = ZalsaraParser.CalculateCheckSum(buf, buf.Count() - 1); 
            buf[index++] = 0x04;
            return buf;
        }
        
        #endregion
    }
}
