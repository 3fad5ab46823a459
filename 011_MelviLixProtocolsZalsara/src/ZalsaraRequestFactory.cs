/*
 * Builds the ZalsaraRequest objects for one board's command set. Each public static method sets a
 * fixed command string, a timeout class, a TagID and a parameter dictionary keyed by
 * ZalsaraAvailableParameters, then returns the result as a ConnectionRequest without sending
 * anything. No state is kept between calls, so the methods can run in any order and each call
 * yields a new request. Every request carries BoardID. Most methods route the caller's MessageId
 * through CheckGuidHelper. SetParameterRequest, EepReadBlk (and the three readers built on it) and
 * Eep2ReadBlk copy MessageId unchanged. The nested V2 class adds preset and KPot commands that use
 * the same helper and layout.
 */
using System;
using System.Collections.Generic;
using Core.Framework.Services.Events;

namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Класс создания стандартных запросов
    /// </summary>
    public abstract class ZalsaraRequestFactory
    {
        /// <summary>
        /// Builds the same "Set_Parameter" command as DspSetParameter, but its positional order is
        /// paramid before dspip, the reverse of DspSetParameter. Callers switching between the two
        /// must reorder arguments. TagID is not passed through CheckGuidHelper, so omitting
        /// MessageId leaves the default Guid in the request.
        /// </summary>
        public static ConnectionRequest SetParameterRequest(int brdId, int paramid, int dspip, float parameter, Guid MessageId = default(Guid))
        {
            // Unlike the other builders, this initializer assigns a new Dictionary to Parameters
            // itself. The others call Parameters.Add straight after construction, so they depend
            // on the constructor leaving Parameters non-null.
            var request = new ZalsaraRequest()
            {
                Command = "Set_Parameter",
                TagID = MessageId,
                TimeOut = ConnectionRequestTimeout.Long,
                Parameters = new Dictionary<string, object>()
            };

            // Keys are added with Dictionary.Add, which throws ArgumentException on a repeated
            // key, so each key appears once per request. Here the value is added first, unlike
            // DspSetParameter. That matters only to a consumer that enumerates the dictionary
            // instead of looking keys up.
            request.Parameters.Add(ZalsaraAvailableParameters.FloatValue, parameter);
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspip);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            return request;
        }

        /// <summary>
        /// Reads 8 bytes at 0x4038 through EepReadBlk. GetDeviceHeader reads 64 bytes from 0x4000,
        /// covering 0x4000 to 0x403F, so these 8 bytes (0x4038 to 0x403F) are the last eight of
        /// that same range.
        /// </summary>
        public static ConnectionRequest GetDspFirmwareVersion(int brdId, Guid MessageId = default(Guid))
        {
            return EepReadBlk(brdId, 0x4038, 8, MessageId);
        }

        /// <summary>
        /// Fetches 64 bytes from 0x4000 with the short timeout, and keeps the caller's MessageId
        /// unchanged, like every EepReadBlk-based reader.
        /// </summary>
        public static ConnectionRequest GetDeviceHeader(int brdId, Guid MessageId = default(Guid))
        {
            return EepReadBlk(brdId, 0x4000, 64, MessageId);
        }

        /// <summary>
        /// Fetches 11 bytes from 0x6000, outside the 0x4000 to 0x403F block used by the two readers
        /// above.
        /// </summary>
        public static ConnectionRequest GetSerialNumber(int brdId, Guid MessageId = default(Guid))
        {
            return EepReadBlk(brdId, 0x6000, 11, MessageId);
        }

        /// <summary>
        /// Shared by the three fixed-address readers above. addr is a ushort, so addresses run from
        /// 0 to 0xFFFF, and len is a byte, so one request asks for at most 255 bytes.
        /// </summary>
        public static ConnectionRequest EepReadBlk(int brdId, ushort addr, byte len, Guid MessageId=default(Guid))
        {
            // The only builder here with the short timeout. No Parameters dictionary is created in
            // this initializer, so the Add calls below rely on ZalsaraRequest providing one.
            var request = new ZalsaraRequest()
            {
                Command = "EEP_ReadBlk",
                TagID = MessageId,
                TimeOut = ConnectionRequestTimeout.Short
            };
            // Address, Len and BoardID are stored boxed as ushort, byte and int. EEPWriteBlock
            // stores Len as a boxed int, and a direct unboxing cast succeeds only for the exact
            // stored type, so any reader of Len meets both types.
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            request.Parameters.Add(ZalsaraAvailableParameters.Len, len);
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }


        /// <summary>
        /// Write counterpart of EepReadBlk, using the long timeout. size is an int rather than a
        /// byte, so it is not capped at 255. It is stored as given, independently of data, so the
        /// two values travel side by side without being tied together here.
        /// </summary>
        public static ConnectionRequest EEPWriteBlock(int brdId,ushort addres,byte[] data, int size, Guid MessageId = default(Guid))
        {
            // When MessageId is omitted, CheckGuidHelper gives this request a newly generated
            // Guid. The EepReadBlk read path keeps TagID exactly as passed.
            var request = new ZalsaraRequest()
            {
                Command = "EEP_WriteBlk",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addres);
            request.Parameters.Add(ZalsaraAvailableParameters.Len, size);
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            // The data array is placed in the dictionary by reference; Dictionary.Add does not
            // copy it.
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
            return request;
        }

        /// <summary>
        /// Same layout as EepReadBlk, but with the EEP2 command and the long timeout instead of the
        /// short one, and the count stored under Size, the key its encoder reads. TagID is passed
        /// through unchanged.
        /// </summary>
        public static ConnectionRequest Eep2ReadBlk(int brdId, ushort addr, byte len, Guid MessageId= default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "EEP2_ReadBlk",
                TagID = MessageId,
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            request.Parameters.Add(ZalsaraAvailableParameters.Size, len);
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// Mirrors EEPWriteBlock apart from the "EEP2_WriteBlk" command. The count goes under Len
        /// here, while Eep2ReadBlk puts its count under Size.
        /// </summary>
        public static ConnectionRequest Eep2WriteBlock(int brdId, ushort addres, byte[] data, int size, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "EEP2_WriteBlk",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addres);
            request.Parameters.Add(ZalsaraAvailableParameters.Len, size);
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
            return request;
        }
        
        /// <summary>
        /// TagID goes through CheckGuidHelper, so this form gets a generated tag when none is
        /// given, whereas SetParameterRequest keeps MessageId as passed. value is a float stored
        /// under FloatValue.
        /// </summary>
        public static ConnectionRequest DspSetParameter(int brdId,int dspid, int paramid, float value, Guid MessageId=default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_Parameter",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspid);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            request.Parameters.Add(ZalsaraAvailableParameters.FloatValue, value);
            return request;
        }

        /// <summary>
        /// Integer variant of DspSetParameter. It uses the same BoardID, DspID and ParameterID
        /// keys, but sends the "Set_Parameter_Light" command with an int under IntValue instead of
        /// a float under FloatValue.
        /// </summary>
        public static ConnectionRequest DspSetParameterLight(int brdId, int dspid, int paramid, int value, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_Parameter_Light",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspid);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            request.Parameters.Add(ZalsaraAvailableParameters.IntValue, value);
            return request;
        }

        /// <summary>
        /// type and subtype are ints under Type and SubType. AdcRead also uses the Type key but
        /// stores a byte, so the boxed type behind that key depends on the command.
        /// </summary>
        public static ConnectionRequest DspSetParameterInfo(int brdId, int dspid, int paramid, int type, int subtype, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_Parameter_Info",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspid);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            request.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            request.Parameters.Add(ZalsaraAvailableParameters.SubType, subtype);
            return request;
        }

        /// <summary>
        /// The parameter info and value reads use the LongLong timeout, where the matching set
        /// commands use Long.
        /// </summary>
        public static ConnectionRequest DspGetParameterInfo(int brdId, int dspid, int paramid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_Parameter_Info",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.LongLong
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspid);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            return request;
        }

        /// <summary>
        /// Same keys and timeout as DspGetParameterInfo; only the command string differs.
        /// </summary>
        public static ConnectionRequest DspGetParameter(int brdId, int dspid, int paramid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_Parameter",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.LongLong
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.DspID, dspid);
            request.Parameters.Add(ZalsaraAvailableParameters.ParameterID, paramid);
            return request;
        }

        /// <summary>
        /// Sends the whole firmware image as a single BytesDataStream entry under the long timeout.
        /// No separate length key is added, so the length is whatever the array holds.
        /// </summary>
        public static ConnectionRequest DspFirmwareUpdate(int brdId, byte[] FirmwareRawData, bool needReboot = false, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Update_Dsp_Fw",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, FirmwareRawData);
            return request;
        }



        /// <summary>
        /// Only BoardID is sent; the command string alone selects the query.
        /// </summary>
        public static ConnectionRequest GetMcuFirmwareVersion(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_Micro_Fw",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// presetid is stored as an int under PresetID, and no range is checked here, so any int
        /// reaches the request.
        /// </summary>
        public static ConnectionRequest MicroGetPresetName(int brdId, int presetid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_Preset_Name",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            return request;
        }

        /// <summary>
        /// Same keys as MicroGetPresetName, but with the LongLong timeout instead of Normal.
        /// </summary>
        public static ConnectionRequest MicroLoadPreset(int brdId, int presetid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Load_Preset",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.LongLong
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            return request;
        }

        /// <summary>
        /// name is stored as given. A null name becomes a null value, since Dictionary accepts null
        /// values.
        /// </summary>
        public static ConnectionRequest MicroSavePreset(int brdId, int presetid, string name, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Save_Preset",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            request.Parameters.Add(ZalsaraAvailableParameters.Name, name);
            return request;
        }

        /// <summary>
        /// BoardID-only poll with the normal timeout.
        /// </summary>
        public static ConnectionRequest MicroGetAnythingChanged(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_Anything_Changed",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// Query side of MicroSetPresetValidity: it sends the preset id without any validity value.
        /// </summary>
        public static ConnectionRequest MicroCheckPresetValidity(int brdId, int presetid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Check_Preset_Validity",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            return request;
        }

        /// <summary>
        /// validityBit is an int under ValiditySet and is not restricted to 0 or 1 here.
        /// </summary>
        public static ConnectionRequest MicroSetPresetValidity(int brdId, int presetid, int validityBit, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_Preset_Valid",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            request.Parameters.Add(ZalsaraAvailableParameters.ValiditySet, validityBit);
            return request;
        }

        /// <summary>
        /// Метод создания запроса на импорт пресета в микроконтроллер по пути на диске
        /// </summary>
        public static ConnectionRequest MicroImportPreset(int brdId, int presetid,string path, Guid MessageId = default(Guid))
        {
            // The timeout is Normal here, while the buffer overload below uses Long for the same
            // command.
            var request = new ZalsaraRequest()
            {
                Command = "Import_Preset",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            request.Parameters.Add(ZalsaraAvailableParameters.FilePath, path);
            // File.ReadAllBytes runs while the request is built. The whole file is loaded into
            // memory at this point, and a missing or unreadable path throws from this factory
            // before anything is sent. The path is also kept under FilePath next to the bytes.
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, System.IO.File.ReadAllBytes(path));
            return request;
        }

        /// <summary>
        /// Метод создания запроса на импорт пресета в микроконтроллер по буферу
        /// </summary>
        public static ConnectionRequest MicroImportPreset(int brdId, int presetid, byte[] preset, Guid MessageId = default(Guid))
        {
            // Same command as the path overload but without FilePath, so the request carries only
            // the bytes. The buffer is stored by reference.
            var request = new ZalsaraRequest()
            {
                Command = "Import_Preset",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, preset);
            return request;
        }


        /// <summary>
        /// Метод создания запроса на экспорт пресета в микроконтроллер по пути на диске
        /// </summary>
        public static ConnectionRequest MicroExportPreset(int brdId, int presetid, string path, Guid MessageId = default(Guid))
        {
            // Unlike the import by path, no file is read here; only the path string goes into the
            // request under FilePath.
            var request = new ZalsaraRequest()
            {
                Command = "Export_Preset",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            request.Parameters.Add(ZalsaraAvailableParameters.FilePath, path);
            return request;
        }

        /// <summary>
        /// bootmode is stored under the shared Mode key, which V1000SetMode and the Lcd methods
        /// also use for their own values.
        /// </summary>
        public static ConnectionRequest MicroReboot(int brdId, int bootmode, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Micro_Reboot_Command",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.LongLong
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Mode, bootmode);
            return request;
        }

        /// <summary>
        /// Same layout as DspFirmwareUpdate (BoardID plus the image under BytesDataStream, long
        /// timeout); only the command string differs.
        /// </summary>
        public static ConnectionRequest MicroFirmwareUpdate(int brdId, byte[] FirmwareRawData, bool needReboot=false, Guid MessageId=default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Update_Micro_Fw",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, FirmwareRawData);
            return request;
        }

        /// <summary>
        /// The ushort threshold goes under UShortValue, the same key LcdWrite and AdcWrite use for
        /// their ushort values.
        /// </summary>
        public static ConnectionRequest MicroSetThreshold(int brdId, ushort threshold, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Micro_Set_Thr_Command",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.UShortValue, threshold);
            return request;
        }

        /// <summary>
        /// Read counterpart of MicroSetThreshold. It uses Long, where the setter uses Normal.
        /// </summary>
        public static ConnectionRequest MicroGetThreshold(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Micro_Get_Thr_Command",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// BoardID-only request with the long timeout.
        /// </summary>
        public static ConnectionRequest MicroGetLed(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Led_Get_Command",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// The LedValue argument is cast to int before storing, so IntValue holds a boxed int for
        /// this command.
        /// </summary>
        public static ConnectionRequest MicroSetLed(int brdId, LedValue value, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Led_Set_Command",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.IntValue, (int)value);
            return request;
        }

        /// <summary>
        /// The V1000 mode and preset queries send only BoardID, with the normal timeout.
        /// </summary>
        public static ConnectionRequest V1000GetMode(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_V1000_Mode",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// mode goes under the shared Mode key.
        /// </summary>
        public static ConnectionRequest V1000SetMode(int brdId, int mode, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_V1000_Mode",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Mode, mode);
            return request;
        }

        /// <summary>
        /// The preset id goes under PresetID, the same key the Micro preset requests use.
        /// </summary>
        public static ConnectionRequest V1000SetPreset(int brdId, int presetid, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_V1000_PresetId",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.PresetID, presetid);
            return request;
        }

        public static ConnectionRequest V1000GetPreset(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_V1000_PresetId",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// Both delays travel in one entry: IntValue holds a two-element int[] with left at index 0
        /// and right at index 1. For example, delayL 5 and delayR 7 give { 5, 7 }. Other commands
        /// put a single int under IntValue, so the stored shape depends on the command.
        /// </summary>
        public static ConnectionRequest V1000SetDelay(int brdId, int delayL, int delayR, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Set_V1000_Delay",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.IntValue, new int[] { delayL, delayR });
            return request;
        }

        /// <summary>
        /// BoardID-only request with the normal timeout.
        /// </summary>
        public static ConnectionRequest V1000GetDelay(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Get_V1000_Delay",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }


        /// <summary>
        /// address is an int here, unlike the ushort address of the EEP requests and the byte
        /// address of the LCD, ADC and V2 requests.
        /// </summary>
        public static ConnectionRequest FlashSelectArea(int brdId, int address, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Select_Flash_Area",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
            return request;
        }

        /// <summary>
        /// Same keys and timeout as FlashSelectArea; only the command string differs.
        /// </summary>
        public static ConnectionRequest FlashEraseArea(int brdId, int address, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Erase_Flash_Area",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
            return request;
        }

        /// <summary>
        /// Sends the data buffer with BoardID and no Address key, so no target address is part of
        /// this request.
        /// </summary>
        public static ConnectionRequest FlashProgramArea(int brdId, byte[] data,  Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Progam_Flash_Data",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
            return request;
        }

        /// <summary>
        /// BoardID-only request with the normal timeout.
        /// </summary>
        public static ConnectionRequest FlashDumpArea(int brdId, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "Dump_Flash_Data",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            return request;
        }

        /// <summary>
        /// Uses Size for the count, as Eep2ReadBlk does, rather than Len. Both address and size are
        /// ints.
        /// </summary>
        public static ConnectionRequest FlashReadBlk(int brdId, int address, int size, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "ReadBlk_Flash",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
            request.Parameters.Add(ZalsaraAvailableParameters.Size, size);
            return request;
        }
        
        /// <summary>
        /// addr is a byte, so register addresses range from 0 to 255. value is a ushort under
        /// UShortValue.
        /// </summary>
        public static ConnectionRequest LcdWrite(int brdId,byte addr, ushort value,  Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "LCD_WRITE_REG",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Normal
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            request.Parameters.Add(ZalsaraAvailableParameters.UShortValue, value);
            return request;
        }

        /// <summary>
        /// The register read uses LongLong, while LcdWrite uses Normal.
        /// </summary>
        public static ConnectionRequest LcdRead(int brdId, byte addr, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "LCD_READ_REG",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.LongLong
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            return request;
        }

        /// <summary>
        /// Set mode - data store
        /// </summary>
        public static ConnectionRequest LcdOn(int brdId, int store,  Guid MessageId = default(Guid))
		{
			 // store is an int placed under Mode. LcdOff uses the same key with the "Set_Lcd_Off"
			 // command.
			 var request = new ZalsaraRequest()
			{
					Command = "Set_Lcd_On",
					TagID = CheckGuidHelper(MessageId),
					TimeOut = ConnectionRequestTimeout.Normal
			};
			request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
			request.Parameters.Add(ZalsaraAvailableParameters.Mode, store);
			return request;
		}

		/// <summary>
		/// set mode store - data
		/// </summary>
		public static ConnectionRequest LcdOff(int brdId, int store,  Guid MessageId = default(Guid))
		{
			// Same layout as LcdOn apart from the command string.
			var request = new ZalsaraRequest()
			{
					Command = "Set_Lcd_Off",
					TagID = CheckGuidHelper(MessageId),
					TimeOut = ConnectionRequestTimeout.Normal
			};
			request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
			request.Parameters.Add(ZalsaraAvailableParameters.Mode, store);
			return request;
		}

		/// <summary>
		/// Sends the "Set_Lcd_Autodim" command with mode under the shared Mode key.
		/// </summary>
		public static ConnectionRequest LcdAutoPowerOff(int brdId,int mode,  Guid MessageId = default(Guid))
		{
			var request = new ZalsaraRequest()
			{
					Command = "Set_Lcd_Autodim",
					TagID = CheckGuidHelper(MessageId),
					TimeOut = ConnectionRequestTimeout.Normal
			};
			request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
			request.Parameters.Add(ZalsaraAvailableParameters.Mode, mode);
			return request;
		}

        /// <summary>
        /// type and addr are both bytes, stored under Type and Address.
        /// </summary>
        public static ConnectionRequest AdcRead(int brdId, byte type, byte addr, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "AdcReadCommand",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            return request;
        }

        /// <summary>
        /// Write form of AdcRead: the same Type and Address entries plus a ushort under
        /// UShortValue.
        /// </summary>
        public static ConnectionRequest AdcWrite(int brdId, byte type, byte addr, ushort value, Guid MessageId = default(Guid))
        {
            var request = new ZalsaraRequest()
            {
                Command = "AdcWriteCommand",
                TagID = CheckGuidHelper(MessageId),
                TimeOut = ConnectionRequestTimeout.Long
            };
            request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
            request.Parameters.Add(ZalsaraAvailableParameters.Type, type);
            request.Parameters.Add(ZalsaraAvailableParameters.Address, addr);
            request.Parameters.Add(ZalsaraAvailableParameters.UShortValue, value);
            return request;
        }

        #region Проверка идентификации пакета(package)
        /// <summary>
        /// Returns uniqueid when the caller supplied one, otherwise a new random value from
        /// Guid.NewGuid. Two requests built without an id therefore get distinct tags, while
        /// reusing one supplied id across calls gives those requests the same tag.
        /// </summary>
        private static Guid CheckGuidHelper(Guid uniqueid)
        {
            // Because the check compares against default(Guid), a caller cannot send the default
            // value as a tag through any method that uses this helper; it is always replaced.
            if (uniqueid != default(Guid))
            {
                return uniqueid;
            }
            return Guid.NewGuid();
        }
        #endregion

        /// <summary>
        /// Being a nested static class, it cannot be instantiated and can call the enclosing
        /// class's private CheckGuidHelper. Every method here uses the long timeout, and the preset
        /// methods take a byte address, so 0 to 255.
        /// </summary>
        public static class V2
        {

            #region Preset operations

            /// <summary>
            /// The write methods share one layout: BoardID, the byte address under Address and the
            /// buffer under BytesDataStream. Only the command string tells the header, attribute,
            /// payload, configuration and whole-preset writes apart.
            /// </summary>
            public static ConnectionRequest PresetsWriteHeader(int brdId, byte address, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Write_Header",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }

            public static ConnectionRequest PresetsWriteAttribute(int brdId, byte address, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Write_Attribute",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }

            public static ConnectionRequest PresetsWritePayload(int brdId, byte address, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Write_PayLoad",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }

            public static ConnectionRequest PresetsWriteConfiguration(int brdId, byte address, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Write_Configuration",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }

            /// <summary>
            /// Writes under "Preset_Write", the command without a section suffix. Its keys match
            /// the four section writers above.
            /// </summary>
            public static ConnectionRequest PresetsWrite(int brdId, byte address, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Write",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }

            /// <summary>
            /// The read methods mirror the writers, with BoardID and Address but no data entry.
            /// </summary>
            public static ConnectionRequest PresetsReadHeader(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Read_Header",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            public static ConnectionRequest PresetsReadAttribute(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Read_Attribute",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            public static ConnectionRequest PresetsReadPayload(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Read_PayLoad",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            public static ConnectionRequest PresetsReadConfiguration(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Read_Configuration",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            /// <summary>
            /// Whole-preset read under "Preset_Read", the read form of PresetsWrite.
            /// </summary>
            public static ConnectionRequest PresetsRead(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Read",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            /// <summary>
            /// Sends the "Preset_Load" command with the byte address under Address.
            /// </summary>
            public static ConnectionRequest PresetsConfigurationLoad(int brdId, byte address, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Load",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.Address, address);
                return request;
            }

            /// <summary>
            /// BoardID-only request in the preset group.
            /// </summary>
            public static ConnectionRequest PresetsGetCount(int brdId, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "Preset_Get_Count",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                return request;
            }

            #endregion

            #region Kpot operation
            /// <summary>
            /// The KPot requests carry no address; this read sends only BoardID.
            /// </summary>
            public static ConnectionRequest ReadKPotConfiguration(int brdId, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "KPot_Read_Configuration",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                return request;
            }

            /// <summary>
            /// The configuration buffer goes under BytesDataStream by reference, as in the other
            /// write requests.
            /// </summary>
            public static ConnectionRequest WriteKPotConfiguration(int brdId, byte[] data, Guid MessageId = default(Guid))
            {
                var request = new ZalsaraRequest()
                {
                    Command = "KPot_Write_Configuration",
                    TagID = CheckGuidHelper(MessageId),
                    TimeOut = ConnectionRequestTimeout.Long
                };
                request.Parameters.Add(ZalsaraAvailableParameters.BoardID, brdId);
                request.Parameters.Add(ZalsaraAvailableParameters.BytesDataStream, data);
                return request;
            }
            #endregion

        }
    }
}
