using MelviLix.Connection.USB.Properties;
using Caliburn.Micro;
using Core.Framework.Services.Connection;
using Core.Framework.Threading;
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Windows.Forms;
using System.Threading;
using Core.Framework.Services.Device;

namespace MelviLix.Connection.USB
{
    /// <summary>
    /// Runs queued ProtocolUSB requests against the native KaslibApi and sends back results.
    /// AddToQueue puts each request on an inbound executor. CommandDispatcher runs it under a
    /// static lock and picks a handler by its Command string. Each handler unpacks the positional
    /// Params, calls native functions and builds a response that echoes Command. Most handlers also
    /// echo ID. Every per-device handler puts the device first and the summed native return code
    /// second in its response. Responses go to an outbound executor, whose ResultDispatcher passes
    /// them to the static Callback that ConnectionUSB instances subscribe to.
    /// </summary>
    public static class USBManager
    {
        #region Device Command String
        /// <summary>
        /// Dispatch compares Command with these values exactly, so a request must carry the same
        /// text, letter for letter.
        /// </summary>
        internal const string SET_PARAMETER_COMMAND = "Set_Parameter";
        internal const string RESTORE_PARAMETER_COMMAND = "Restore_Parameter";
        internal const string GET_PARAMETER_COMMAND = "Get_Parameter";
        internal const string GET_PARAMETER_INFO_COMMAND = "Get_Parameter_Info";
        internal const string STORE_PARAMETER_COMMAND = "Store_Parameter";
        internal const string CHANGE_FILTER_TYPE_COMMAND = "Change_Filter_Type";
        internal const string FW_UPDATE_COMMAND = "Fw_Update";
        internal const string GET_PRIVATE_DATA_COMMAND = "Get_Private_Data";
        internal const string WRITE_PRIVATE_DATA_COMMAND = "Write_Private_Data";
        internal const string LOAD_COMPRESSORC_CURVE_COMMAND = "Load_Compressor_Curve";
        internal const string GET_FIRMWARE_VERSION_COMMAND = "Get_Firmware_Version";
        /// <summary>
        /// Requests must carry this exact value to reach SetParameterInfo_Command.
        /// </summary>
        internal const string SET_PARAMETER_INFO_COMMAND = "Set_Paramter_Info"; //No SPEC

        #endregion


        /// <summary>
        /// Static lock held for each whole dispatch, so no two requests reach the native library at
        /// the same time through CommandDispatcher.
        /// </summary>
        static object m_synkRoot = new Object();

        /// <summary>
        /// The only way results leave this class. ResultDispatcher invokes it for every response,
        /// and ConnectionUSB instances attach with +=.
        /// </summary>
        public static ReadCallback Callback;

        /// <summary>
        /// Runs CommandDispatcher once for each request passed to AddToQueue.
        /// </summary>
        private static SerialActionExecutor<ProtocolUSB> m_bufferInManager = new SerialActionExecutor<ProtocolUSB>();


        /// <summary>
        /// Carries finished responses to ResultDispatcher on a second queue, separate from the one
        /// carrying requests.
        /// </summary>
        private static SerialActionExecutor<ProtocolUSB> m_bufferOutManager = new SerialActionExecutor<ProtocolUSB>();
        static ILog Log;
        static USBManager()
        {
            Log = LogManager.GetLog(typeof(USBManager));
            
        }

        public static void AddToQueue(IProtocol protocol)
        {
            // The direct cast throws InvalidCastException, on the caller's thread, for any
            // IProtocol that is not a ProtocolUSB.
            m_bufferInManager.EnqueueAction(CommandDispatcher, (ProtocolUSB)protocol);
        }


        private static void CommandDispatcher(ProtocolUSB protocol)
        {
            lock (m_synkRoot)
            {
                Thread.CurrentThread.Priority = ThreadPriority.Highest;

                // Stays the result when no case matches, so an unknown command still produces an
                // empty response with no Command or Params.
                ProtocolUSB ResultProtocol = new ProtocolUSB();

                switch (protocol.Command)
                {
                    case "Open":
                        ResultProtocol = Open_Command(protocol);
                        break;
                    case "Discovery":
                        ResultProtocol = Discovery_Command(protocol);
                        break;
                    case "Close":
                        // Params[0] is the raw KASLIB_Close return; ConnectionUSB ignores it and
                        // clears IsConnected.
                        ResultProtocol = new ProtocolUSB { Command = protocol.Command, Params = new object[] { KaslibApi.KASLIB_Close() } };
                        break;
                    case SET_PARAMETER_COMMAND:
                        ResultProtocol = SetParameterValue_Command(protocol);
                        break;
                    case GET_PARAMETER_INFO_COMMAND:
                        ResultProtocol = GetParameterInfo_Command(protocol);
                        break;
                    case RESTORE_PARAMETER_COMMAND:
                        ResultProtocol = RestoreParameter_Command(protocol);
                        break;
                    case GET_PARAMETER_COMMAND:
                        ResultProtocol = GetParameter_Command(protocol);
                        break;
                    case STORE_PARAMETER_COMMAND:
                        ResultProtocol = StoreParameter_Command(protocol);
                        break;
                    case CHANGE_FILTER_TYPE_COMMAND:
                        ResultProtocol = ChangeFilterType_Command(protocol);
                        break;
                    case FW_UPDATE_COMMAND:
                        ResultProtocol = FwUpdate_Command(protocol);
                        break;
                    case GET_PRIVATE_DATA_COMMAND:
                        ResultProtocol = ReadPrivateData_Command(protocol);
                        break;
                    case WRITE_PRIVATE_DATA_COMMAND:
                        ResultProtocol = WritePrivateData_Command(protocol);
                        break;
                    case LOAD_COMPRESSORC_CURVE_COMMAND:
                        ResultProtocol = LoadCompressorCurve_Command(protocol);
                        break;
                    case SET_PARAMETER_INFO_COMMAND:
                        ResultProtocol = SetParameterInfo_Command(protocol);
                        break;
                    default:
                        break;
                }
                // Queued while the lock is still held, so responses enter the outbound queue in
                // the order their commands finished.
                m_bufferOutManager.EnqueueAction(ResultDispatcher, ResultProtocol);


            }
        }

        private static void ResultDispatcher(ProtocolUSB protocol)
        {
            Callback(protocol);
        }

        /// <summary>
        /// Maps the native open result to the value ConnectionUSB checks. A native return of 1
        /// becomes 1, and any other value becomes 0. For example, native 0 gives ret 0, and
        /// ConnectionUSB then sets IsConnected.
        /// </summary>
        private static ProtocolUSB Open_Command(ProtocolUSB protocol)
        {
            int ret = -1;
            ProtocolUSB Responce = new ProtocolUSB();
            if (KaslibApi.KASLIB_Open((byte)240, 400, 4) != 1) ret = 0;
            else ret = 1;


            Responce.Command = protocol.Command;
            Responce.Params = new object[] { ret };
            return Responce;

        }

        /// <summary>
        /// Params[0] of the response is the sum of every native return code in this method: the
        /// discovery call, the board count and one GetBoardInfo per board. It is 0 only when the
        /// codes add up to 0.
        /// </summary>
        private static ProtocolUSB Discovery_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce = new ProtocolUSB();
            int result = 0;

            byte deviceNum = 0;
            String name = "";
            byte[] guid = new byte[8];
            byte id = 0;
            result += KaslibApi.KASLIB_Discovery((byte)0x00, (int)0x04);
            result += KaslibApi.KASLIB_GetBoardNum(ref deviceNum);

            List<byte[]> GuidList = new List<byte[]>();
            List<String> NameList = new List<string>();
            // Loops over the count the native call wrote into deviceNum; a count of 0 returns
            // empty lists.
            for (int i = 0; i < deviceNum; i++)
            {
                id = (byte)i;
                result += KaslibApi.GetBoardInfo(id, ref guid, ref name);
                String _name = name;
                byte[] _guid = guid;
                GuidList.Add(_guid);
                NameList.Add(_name);
            }
            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            // Packed in the order Discovery_CommandResult reads: summed code, board count as a
            // byte, identifier list and name list.
            Responce.Params = new object[] { result, deviceNum, GuidList, NameList };
            Responce.ID = protocol.ID;

            // The two lists appear in the log as their type names, not their elements.
            Log.Info("Discovery \nreturn = {0}\nboardNum = {1}\nguids = {2}\nnames = {3}", result, deviceNum, GuidList, NameList);
            return Responce;
        }

        /// <summary>
        /// パラメータ値の読み込み
        /// </summary>
        /// <param name="deviceID">対象とする機器ID</param>
        /// <param name="Param">
        /// Param[0] =  対象とする機器
        /// Param[1] =  対象とする機器ID
        /// </param>
        /// <returns>処理結果フラグ(0:成功 それ以外：失敗)</returns>
        private static ProtocolUSB RestoreParameter_Command(ProtocolUSB protocol)
        {
            Thread.CurrentThread.Priority = ThreadPriority.Highest;
            ProtocolUSB Responce;
            int ret = 0;
            // Params[1] must be a boxed int; a boxed byte throws InvalidCastException on unboxing.
            // The int is then truncated to a byte, so 258 becomes 2.
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = 0;
            int paramNum = 0;

            IDevice item = protocol.Params[0] as IDevice;
            // When Params[0] is not a device, no native call runs, and the response reports ret 0
            // and paramNum 0.
            if (item != null)
            {

                // The three steps always run in order on channel 0, even after a nonzero return.
                // ret is their sum, and paramNum receives the parameter count.
                ret += KaslibApi.KASLIB_LoadConfigFromEEP((byte)deviceId, chNo);
                ret += KaslibApi.KASLIB_RestoreDspParam(deviceId, chNo, 0, 0);
                ret += KaslibApi.KASLIB_GetParamNum(deviceId, chNo, ref paramNum);
            }

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo, paramNum };
            Log.Info("Restore Parameter \ndev = {0}, ret = {1} , paramNum {2}", item, ret, paramNum);
            return Responce;
        }


        /// <summary>
        /// ドライバ値の更新
        /// </summary>
        /// <param name="deviceID">対象とする機器ID</param>
        /// <param name="chNo">対象とするチャンネルNo</param>
        /// <param name="paramID">対象とするパラメータID</param>
        /// <param name="paramValue">パラメータ値</param>
        /// <returns>処理結果フラグ(0:成功 それ以外：失敗)</returns>
        private static ProtocolUSB SetParameterValue_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;

            IDevice item = protocol.Params[0] as IDevice;
            byte deviceId = (byte)(int)protocol.Params[1];
            // chNo is only echoed in the response; the native call below is always given channel
            // 0.
            byte chNo = (byte)(int)protocol.Params[2];         // =0 : all ,=1/2...:CHNo  
            byte paramId = (byte)(int)protocol.Params[3];
            // Params[4] must be a boxed float; a boxed double or int throws InvalidCastException.
            float paramValue = (float)protocol.Params[4];
            // Runs whether or not Params[0] is a device.
            ret += KaslibApi.KASLIB_SetParam((byte)deviceId, 0, paramId, paramValue);
            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, (int)chNo, (int)paramId, paramValue };

            Log.Info("Set Parameter \ndev = {0}\nret = {1}\nparId = {2}\nparValue = {3}", item, ret, paramId, paramValue);
            return Responce;
        }

        private static ProtocolUSB SetParameterInfo_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;

            IDevice item = protocol.Params[0] as IDevice;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];         // =0 : all ,=1/2...:CHNo  
            byte paramId = (byte)(int)protocol.Params[3];
            byte type = (byte)(int)protocol.Params[4];
            byte subType = (byte)(int)protocol.Params[5];
            unsafe
            {
                // The label is built from the parameter ID, for example paramId 5 gives "PARAM_5".
                String value = string.Format("PARAM_{0}", paramId);
                // fixed pins the UTF-16 string so the native call gets a stable char pointer,
                // which is valid only inside this block.
                fixed (char* pstr = value)
                {
                    ret += KaslibApi.KASLIB_SetParamInfo(deviceId, chNo, paramId, type, subType, pstr);
                }
            }
            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, (int)chNo, (int)paramId, (int)type, (int)subType };

            Log.Info("Set Parameter Info \ndev = {0}\nret = {1}\nparId = {2}\nType = {3}\nSubType = {4}", item, ret, paramId, type, subType);
            return Responce;
        }

        //
        //
        //[in] deviceId	対象とする機器ID
        //[in] chNo	対象とするチャンネルNo
        //[in] paramId	対象とするパラメータID
        //[out] type	サブウインドウの種別
        //[out] subType	サブウインドウの種別詳細
        //[out] str	日本語文字列(624byteまで)
        //
        //
        private static ProtocolUSB GetParameterInfo_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;



            IDevice item = protocol.Params[0] as IDevice;
            byte deviceId = (byte)(int)protocol.Params[1];
            // Channel and parameter ID stay ints here and are cast to byte only for the native
            // call, so the response echoes the caller's int values.
            int chNo = (int)protocol.Params[2];
            int paramId = (int)protocol.Params[3];
            // These defaults (0, 0 and "") are returned unchanged when Params[0] is not a device.
            byte type = 0;
            byte subType = 0;
            String str = "";

            if (item != null)
            {
                ret += KaslibApi.GetParamInfo(deviceId, (byte)chNo, (byte)paramId, ref type, ref subType, ref str);
            }
            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            // Response layout: device, ret, channel, parameter ID, type, sub-type, then the string
            // from the native call.
            Responce.Params = new object[] { item, ret, chNo, paramId, (int)type, (int)subType, str };
            Log.Info("Get Parameter Info \ndev = {0}\nret = {1}\nparId = {2}\ntype = {3}\nsubType = {4}", item, ret, paramId, type, subType);
            return Responce;
        }



        private static ProtocolUSB GetParameter_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;

            IDevice item = protocol.Params[0] as IDevice;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];         // =0 : all ,=1/2...:CHNo  
            int paramId = (int)protocol.Params[3];

            // Returned as 0 when Params[0] is not a device.
            float paramValue = 0;
            if (item != null)
            {
                ret += KaslibApi.GetParam(deviceId, chNo, (byte)paramId, ref paramValue);
            }

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, (int)chNo, paramId, paramValue };
            Log.Info("Get Parameter \ndev = {0}\nret = {1}\nparId = {2}\nparValue = {3}", item, ret, paramId, paramValue);

            return Responce;
        }

        /// <summary>
        /// 保存機能
        /// </summary>
        /// <param name="deviceID">対象とする機器ID</param>
        /// <returns>処理結果フラグ(0:成功 それ以外：失敗)</returns>
        private static ProtocolUSB StoreParameter_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = 0;
            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {
                ret += KaslibApi.KASLIB_StoreDspParam((byte)deviceId, chNo, 0, 0);
                // The save runs only when the store returned 0, so on failure ret holds the
                // store's code alone.
                if (ret == 0) ret += KaslibApi.KASLIB_SaveConfigToEEP((byte)deviceId, chNo);



            }

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo };
            Log.Info("Store Parameter \ndev = {0}\nret = {1}", item, ret);

            return Responce;
        }

        //
        //
        //[in] deviceId デバイスID 
        //[in] chNo    対象とするチャンネルNo
        //[in] paramId パラメータID 
        //[in] filttype    変更するフィルタタイプ
        //
        //
        private static ProtocolUSB ChangeFilterType_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;
            // Params[2] is not read; the channel is fixed at 0, both in the native call and in the
            // response.
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = 0;
            byte paramId = (byte)(int)protocol.Params[3];
            byte filttype = (byte)(int)protocol.Params[4];
            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {
                ret += KaslibApi.KASLIB_ChangeFilterType(deviceId, 0, paramId, filttype);
            }

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo, (int)paramId, (int)filttype };
            Log.Info("Change Filter Type \ndev = {0}\nret = {1}\nparId = {2}\nFiltType = {3}", item, ret, paramId, filttype);

            return Responce;
        }


        //
        //
        //[in] deviceId デバイスID 
        //[in] chNo    対象とするチャンネルNo 
        //[in] firmwareVersion バージョン情報 
        //[in] filepath	駆動機器（USB）モデル名(.usm) 
        //
        //
        private static ProtocolUSB FwUpdate_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];
            String firmwareVersion = (String)protocol.Params[3];
            String filepath = (String)protocol.Params[4];
            String kapmFilepath = (String)protocol.Params[5];
            // Params[6] must be an Action<int>, or null to receive no progress.
            Action<int> ProgressAction = (Action<int>)protocol.Params[6];

            // Set for the length of the update so that progress from the registered TextBox
            // reaches the caller, then cleared after the native steps.
            ProtocolManagerUSB.ProgressChanging = ProgressAction;


            // The version text is read as hexadecimal, for example "1A" gives 26; text that is not
            // hex throws FormatException.
            int version = int.Parse(firmwareVersion, System.Globalization.NumberStyles.HexNumber);
            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {

                // Update, configuration load and save all run in order even after a nonzero
                // return, and ret is their sum.
                ret += KaslibApi.KASLIB_FwUpdate(deviceId, chNo, version, filepath);

                ret += KaslibApi.KASLIB_LoadConfigFromKapm(deviceId, chNo, kapmFilepath);

                ret += KaslibApi.KASLIB_SaveConfigToEEP(deviceId, chNo);

            }
            ProtocolManagerUSB.ProgressChanging = null;
            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo, firmwareVersion, filepath };
            Log.Info("FwUpdate \ndev = {0}\nret = {1}\nfirmwareVersion = {2}\nfilepath = {3}\n", item, ret, firmwareVersion, filepath);

            return Responce;
        }


        //
        //
        //[out] privatedata プライベートデータ領域データ
        //
        //
        private static ProtocolUSB ReadPrivateData_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];
            int length = (int)protocol.Params[3];

            // The buffer size comes from the caller; a negative length throws OverflowException.
            byte[] outByteArray = new byte[length];

            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {
                // Passed by ref, so the array returned in the response is whatever the native call
                // leaves in outByteArray.
                ret += KaslibApi.ReadPrivateData(deviceId, chNo, ref outByteArray, length);
            }

            String file = Encoding.UTF8.GetString(outByteArray);

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo, outByteArray };
            // BitConverter.ToString writes the bytes as dash-separated hex pairs, for example
            // 01-AB.
            Log.Info("ReadPrivateData \ndev = {0}\nret = {1}\nbuffer = {2}", item, ret, BitConverter.ToString(outByteArray));
            return Responce;
        }

        //
        //
        //[in] privatedata プライベートデータ領域データ			 
        //
        //
        private static ProtocolUSB WritePrivateData_Command(ProtocolUSB protocol)
        {
            ProtocolUSB Responce;
            int ret = 0;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];
            // Params[3] must be a byte array, which is sent to the native call as given.
            byte[] data = (byte[])protocol.Params[3];

            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {
                ret += KaslibApi.WritePrivateData(deviceId, chNo, data);
            }


            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo };
            Log.Info("WritePrivateData \ndev = {0}\nret = {1}\nbuffer = {2}", item, ret, BitConverter.ToString(data));
            return Responce;
        }


        //
        //
        //[in] devId		対象とする機器ID 
        //[in] chNo		対象とするCH No 
        //[in] paramId	対象とするパラメータID 
        //[in] cmpPath	プリセットするコンプレッサーキーブファイル（ASCIIコード文字列） 
        //
        //
        private static ProtocolUSB LoadCompressorCurve_Command(ProtocolUSB protocol)
        {

            ProtocolUSB Responce;
            int ret = 0;
            byte deviceId = (byte)(int)protocol.Params[1];
            byte chNo = (byte)(int)protocol.Params[2];
            byte paramId = (byte)(int)protocol.Params[3];
            // The compressor curve path is passed to the native call as given and echoed in the
            // response.
            String cmpPath = (String)protocol.Params[4];

            IDevice item = protocol.Params[0] as IDevice;
            if (item != null)
            {
                ret += KaslibApi.KASLIB_LoadComprCurve(deviceId, chNo, paramId, cmpPath);
            }

            Responce = new ProtocolUSB();
            Responce.Command = protocol.Command;
            Responce.ID = protocol.ID;
            Responce.Params = new object[] { item, ret, chNo, paramId, cmpPath };
            Log.Info("LoadCompressorCurve \ndev = {0}\nret = {1}\nparamid = {2}\ncmpPath = {3}", item, ret, paramId, cmpPath);
            return Responce;
        }



    }
}
