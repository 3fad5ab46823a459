/*
 * Exposes a native board-control library to managed code through byte-coded constants for modes,
 * configuration sources, pins, models, boot modes and filter types, plus the library's entry
 * points and wrappers for its pointer-based calls. Boards and devices are addressed by byte ids on
 * every per-board call. Each wrapper pins a managed array or variable with fixed, passes the
 * pointer to an extern, and turns the filled buffer into a byte array, float or string. Three of
 * the wrappers map any non-zero native result to KASLIB_ERROR, while GetParam passes the native
 * status through unchanged.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace MelviLix.Connection.USB
{
    public class KaslibApi
    {
        /// <summary>
        /// These are the status codes the wrappers below compare against and return.
        /// </summary>
        public const Byte KASLIB_OK = 0;
        public const Byte KASLIB_ERROR = 1;

        // mode
        public const Byte KASLIB_MODE_USB = 0;
        public const Byte KASLIB_MODE_RS485 = 1;
        public const Byte KASLIB_MODE_DEMO = 2;

        // config
        public const Byte KASLIB_MODE_LOAD_CONFIG_FROM_KAPM = 0;
        /// <summary>
        /// The configuration values use only bits 4 and 5, and the value-loading values only bits 6
        /// and 7, so neither group overlaps the mode values 0 to 2.
        /// </summary>
        public const Byte KASLIB_MODE_LOAD_CONFIG_FROM_EEPROM = 16;
        public const Byte KASLIB_MODE_LOAD_CONFIG_FROM_BIN = 32;
        public const Byte KASLIB_MODE_LOAD_CONFIG_NONE = 48;
        public const Byte KASLIB_MODE_LOAD_VALUES_FROM_RAM = 0;
        public const Byte KASLIB_MODE_LOAD_VALUES_FROM_EEPROM = 64;
        public const Byte KASLIB_MODE_LOAD_VALUES_NONE = 192;

        // pin
        public const Byte KASLIB_PIN_LED1 = 0;
        public const Byte KASLIB_PIN_LED2 = 1;
        public const Byte KASLIB_PIN_WP = 2;
        public const Byte KASLIB_PIN_SELFBOOT = 3;
        public const Byte KASLIB_PIN_DSPRESET = 4;

        // Model
        public const Byte KASLIB_MODEL_EDSP = 0;
        public const Byte KASLIB_MODEL_EDSP_LITE = 1;
        public const Byte KASLIB_MODEL_BLUE = 2;
        public const Byte KASLIB_MODEL_RED = 3;
        public const Byte KASLIB_MODEL_CONSUMER = 4;
        public const Byte KASLIB_MODEL_KB1R = 5;
        public const Byte KASLIB_MODEL_PELRITO18 = 6;
        public const Byte KASLIB_MODEL_PELRITO12 = 7;
        public const Byte KASLIB_MODEL_KRM33 = 8;
        public const Byte KASLIB_MODEL_UNKNOWN = 255;

        /// <summary>
        /// 256 does not fit in a Byte, so this is declared Int16, while board ids themselves are
        /// passed as Byte, from 0 to 255.
        /// </summary>
        public const Int16 KASLIB_MAX_BOARDS = 256;
        public const Byte KASLIB_MAX_DEVICES = 4;
        public const Int16 KASLIB_MAX_PARAMS = 512;

        // Boot mode
        public const Byte KASLIB_BOOT_MODE_EEPROM = 0;
        public const Byte KASLIB_BOOT_MODE_I2C = 1;

        /// <summary>
        /// These are the codes passed as par_type to KASLIB_SetParamInfo and
        /// KASLIB_ChangeFilterType, and written back through par_type by KASLIB_GetParamInfo.
        /// </summary>
        public const byte TYPE_LS_FILTER = 2;			// low shelving filter
        public const byte TYPE_HS_FILTER = 3;			// high shelving filter
        public const byte TYPE_PARAMETRIC_FILTER = 4;	// parametric filter
        public const byte TYPE_BP_FILTER = 6;			// 2nd order BPF filter
        public const byte TYPE_HP_BUTT_FILTER = 16;		// High Pass Butterworth filter
        public const byte TYPE_LP_FILTER = 17;			// Low Pass filter
        public const byte TYPE_HP_FILTER = 18;			// High Pass filter
        public const byte TYPE_LP_BUTT_FILTER = 48;		// Low Pass Butterworth filter
        public const byte TYPE_LP_BESSEL_FILTER = 49;	// Low Pass Bessel filter
        public const byte TYPE_HP_BESSEL_FILTER = 50;	// High Pass Bessel filter

        /// <summary>
        /// This is matched against the par_subtype of a parameter.
        /// </summary>
        public const byte SUBTYPE_GAIN = 4;				// gain parameter
        public const byte SUBTYPE_GAIN2 = 33;			// gain parameter for Consumer

        public const Byte MOD_KB1 = 1;
        public const Byte MOD_KA11 = 2;

        [DllImport("kasigmalib.dll")] public static extern int KASLIB_OpenAuto(int mode);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_Open(int mode, int param, int maxBoard);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_Close();
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_Discovery(int mode, int maxBoard);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_GetBoardNum(ref Byte boardNum);
        /// <summary>
        /// This extern is private because it needs raw buffers; GetBoardInfo supplies an 8-byte
        /// guid buffer and a 100-byte name buffer.
        /// </summary>
        [DllImport("kasigmalib.dll")] private static extern unsafe int KASLIB_GetBoardInfo(Byte brdid, Byte* guid, Byte* name);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_GetParamNum(Byte brdid, Byte dev_id, ref int param_num);
        [DllImport("kasigmalib.dll")] unsafe public static extern int KASLIB_GetParam(Byte brd_id, Byte dev_id, Byte par_id, float* par_value);
        [DllImport("kasigmalib.dll")] unsafe public static extern int KASLIB_SetParam(Byte brd_id, Byte dev_id, Byte par_id, float par_value);
        /// <summary>
        /// par_name points to 16-bit C# chars, unlike the byte name buffer that KASLIB_GetParamInfo
        /// fills.
        /// </summary>
        [DllImport("kasigmalib.dll")] unsafe public static extern int KASLIB_SetParamInfo(Byte brd_id, Byte dev_id, Byte par_id, Byte par_type, Byte par_subtype, char* par_name);
        [DllImport("kasigmalib.dll")] public static extern unsafe int KASLIB_GetParamInfo(Byte brd_id, Byte dev_id, Byte par_id, ref Byte par_type, ref Byte par_subtype, Byte* par_name);
        /// <summary>
        /// The string parameters of these imports are marshalled with the default DllImport
        /// CharSet, which is ANSI.
        /// </summary>
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_LoadConfigFromKapm(Byte brd_id, Byte dev_id, string config_filename);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_LoadConfigFromEEP(Byte brd_id, Byte dev_id);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_RestoreDspParam(Byte brd_id, Byte dev_id, int addr, int size);
        [DllImport("kasigmalib.dll")] unsafe public static extern int KASLIB_StoreDspParam(Byte brd_id, Byte dev_id, UInt16 addr, UInt32 size);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_SaveConfigToEEP(Byte brd_id, Byte dev_id);
        [DllImport("kasigmalib.dll")] private static extern unsafe int KASLIB_ReadPrivateData(Byte brd_id, Byte dev_id, Byte* data, int size);
        [DllImport("kasigmalib.dll")] private static extern unsafe int KASLIB_WritePrivateData(Byte brd_id, Byte dev_id, Byte* buff, int size);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_ChangeFilterType(Byte brd_id, Byte dev_id, Byte par_id, Byte par_type);
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_FwUpdate(Byte brd_id, Byte dev_id, int fwVer, string filename);		// firmware update
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_RegUserControl(IntPtr hWnd);		// regist ui window handle
        [DllImport("kasigmalib.dll")] public static extern int KASLIB_LoadComprCurve(Byte brd_id, Byte dev_id, Byte par_id, string filename);		// Compressor Response

        /// <summary>
        /// The name is built from the bytes before the first zero, one byte per char, with no
        /// code-page decoding. For example, the bytes 'A','B',0 stop index at 2, drop it to 1, and
        /// fill a two-char array from the back, giving "AB". A zero first byte gives index -1 and
        /// an empty string.
        /// </summary>
        public static unsafe int GetBoardInfo(Byte brdid, ref byte[] guid, ref string name)
        {
            int index = 0;
            char[] temp;
            byte[] byte_guid = new byte[8];
            byte[] byte_name = new byte[100];
            fixed (byte* name2 = byte_name)
            {
                fixed (byte* guid2 = byte_guid)
                {
                    KASLIB_GetBoardInfo(brdid, guid2, name2);
                }
                // The guid array is handed back to the caller as is, after the native call has
                // filled it.
                guid = byte_guid;
                while (byte_name[index] != 0)
                {
                    index++;
                }
                // This steps back from the terminator to the last name byte, so the array length
                // index + 1 equals the name length.
                index--;
                temp = new char[index + 1];
                while (index != -1)
                {
                    temp[index] = (char)byte_name[index];
                    index--;
                }
                name = new string(temp);
            }
            return KASLIB_OK;
        }

        /// <summary>
        /// par_type and par_subtype are written by the native call through ref even when it fails,
        /// but par_name is set only on success, so after a KASLIB_ERROR result it keeps the
        /// caller's value. The name is copied byte by byte up to the first zero, as in
        /// GetBoardInfo.
        /// </summary>
        public static unsafe int GetParamInfo(Byte brd_id, Byte dev_id, Byte par_id, ref Byte par_type, ref Byte par_subtype, ref string par_name)
        {
            int i = 0;
            byte[] temp = new byte[100];
            char[] ctemp;
            fixed (byte* par_nm = temp)
            {
                if (KASLIB_GetParamInfo(brd_id, dev_id, par_id, ref par_type, ref par_subtype, par_nm) == KASLIB_OK)
                {
                    while (temp[i] != 0)
                    {
                        i++;
                    }
                    i--;
                    ctemp = new char[i + 1];
                    while (i != -1)
                    {
                        ctemp[i] = (char)temp[i];
                        i--;
                    }
                    par_name = new string(ctemp);
                    return KASLIB_OK;
                }
                return KASLIB_ERROR;
            }
        }

        /// <summary>
        /// fixed on &amp;val pins the caller's ref float, so the native call writes the value
        /// straight into it.
        /// </summary>
        public static unsafe int GetParam(Byte brd_id, Byte dev_id, Byte par_id, ref float val)
        {
            fixed (float* par_value = &val)
            {
                return KASLIB_GetParam(brd_id, dev_id, par_id, par_value);
            }
        }

        /// <summary>
        /// A fresh array of size bytes is filled, and data is replaced only when the native read
        /// succeeds; on failure the caller's array is left untouched. A negative size throws before
        /// any native call.
        /// </summary>
        public static unsafe int ReadPrivateData(Byte brd_id, Byte dev_id, ref byte[] data, int size)
        {
            byte[] temp = new byte[size];
            fixed (byte* p = temp)
            {
                if (KASLIB_ReadPrivateData(brd_id, dev_id, p, size) != KASLIB_OK) return KASLIB_ERROR;
                data = temp;
            }
            return KASLIB_OK;
        }

        /// <summary>
        /// The whole array is sent, with its length taken from data.Count(), which for an array is
        /// its Length; a null array throws from Count before the native call.
        /// </summary>
        public static unsafe int WritePrivateData(Byte brd_id, Byte dev_id, byte[] data)
        {
            int size = data.Count();
            fixed (byte* p = data)
            {
                if (KASLIB_WritePrivateData(brd_id, dev_id, p, size) != KASLIB_OK) return KASLIB_ERROR;
            }
            return KASLIB_OK;
        }


    }
}
