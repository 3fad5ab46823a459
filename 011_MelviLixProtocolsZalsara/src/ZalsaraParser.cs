/*
 * Decodes Zalsara frames one received byte at a time and computes their XOR checksums. A frame is
 * STX, a board byte, a device byte, a big-endian 16-bit length, that many data bytes, an XOR
 * checksum over everything after STX, and EOX. All parser state lives in static fields, so every
 * caller shares one parser. Init must run first to allocate the buffers; after that, each byte is
 * passed to CheckData and callers poll State for MsgComplete or Error. Utility adds helpers for
 * UTF-8 encoding and for packing floats big-endian.
 */
using Core.Framework.Services.Device;
using System;
using System.Text;
namespace MelviLix.Protocols.Zalsara
{
    internal static class ZalsaraParser
    {
        #region constatns

        /// <summary>
        /// These are the frame delimiters: STX opens a frame and EOX must follow the checksum byte.
        /// </summary>
        public const byte ZALSARA_PARSER_STX = 0x02;
        public const byte ZALSARA_PARSER_EOX = 0x04;

        /// <summary>
        /// The manager compares the address of EEP_ReadBlk replies with this value to pick out the
        /// device header read.
        /// </summary>
        public const int KASLIB_EEP_ZP_DATA_ADDR = 0x4000;
        /// <summary>
        /// Sets the size of both buffers that Init allocates and caps a whole frame, including
        /// header and trailer, not only its data.
        /// </summary>
        public const ushort ZALSARA_MAX_DATA_LEN = 1024;
        public const byte ZALSARA_PARSER_BOARD_DEST_BROADCAST = 0x3E;
        public const byte ZALSARA_MASTER_ID = 0x80;//must be equal to KIT_MASTER_BOARD_ID (0x80) 
        public const byte ZALSARA_PARSER_DEST_MICRO = 0x80;
        public const byte ZALSARA_PARSER_DEST_LCD = 0x81;
        public const byte ZALSARA_PARSER_DEST_CS8422 = 0x82;
        public const byte ZALSARA_PARSER_DEST_EEPROM = 0x84;
        public const byte ZALSARA_PARSER_DEST_ADC = 0x85;
        public const byte ZALSARA_PARSER_DEST_DSP_IN = 0x86;
        public const byte ZALSARA_PARSER_DEST_DSP_OUT = 0x87;
        public const byte ZALSARA_PARSER_DEST_V1000 = 0x8A;
        public const byte ZALSARA_PARSER_DEST_FLASH = 0x8B;
        public const byte ZALSARA_PARSER_DEST_DSP_MIX = 0x8C;
        public const byte ZALSARA_PARSER_DEST_PRESET = 0x8D;
        public const byte ZALSARA_PARSER_DEST_REPLY = 0x40;//must be equal to KIT_SLAVE_TO_MASTER_MASK (0x40)
        #endregion


        /// <summary>
        /// Byte offsets within a frame. Offsets 3 and 4 hold the length, so Command is the first
        /// data byte.
        /// </summary>
        public enum ParserByte : Int32
        {
            Start = 0,
            BoardID = 1,
            DeviceID = 2,
            Command = 5,
        }


        #region private fields
        /// <summary>
        /// The current decoding step; CheckData reads and advances it for every byte.
        /// </summary>
        private static ZalsaraParserState m_state;
        private static byte m_boardDest;            //expected board
        private static byte m_deviceDest;           //expected device
        private static UInt16 m_len;                //expected data len (excluding stx/dest/len/data_xor/eox)
        private static byte m_cmd;
        /// <summary>
        /// Running XOR of every byte from the board byte through the last data byte; it is compared
        /// with the received checksum byte.
        /// </summary>
        private static byte m_dataXor;
        /// <summary>
        /// Number of bytes stored in RxData so far, which is also the index where the next byte
        /// goes.
        /// </summary>
        private static int m_rxDataLen;
        private static byte[] m_rxData;
        private static int m_txDataLen;
        private static byte[] m_txData;
        private static IDevice m_device;
        private static ZalsaraRequest m_txMessage;
        private static Guid m_tagID;
        #endregion

        #region public

        public static ZalsaraParserState State
        {
            get { return ZalsaraParser.m_state; }
            set { ZalsaraParser.m_state = value; }
        }

        public static byte BoardDest
        {
            get { return ZalsaraParser.m_boardDest; }
            set { ZalsaraParser.m_boardDest = value; }
        }

        public static byte DeviceDest
        {
            get { return ZalsaraParser.m_deviceDest; }
            set { ZalsaraParser.m_deviceDest = value; }
        }

        public static ushort Len
        {
            get { return ZalsaraParser.m_len; }
            set { ZalsaraParser.m_len = value; }
        }

        public static byte Cmd
        {
            get { return ZalsaraParser.m_cmd; }
            set { ZalsaraParser.m_cmd = value; }
        }

        public static byte DataXor
        {
            get { return ZalsaraParser.m_dataXor; }
            set { ZalsaraParser.m_dataXor = value; }
        }


        public static int RxDataLen
        {
            get { return ZalsaraParser.m_rxDataLen; }
            set { ZalsaraParser.m_rxDataLen = value; }
        }

        public static byte[] RxData
        {
            get { return ZalsaraParser.m_rxData; }
            set { ZalsaraParser.m_rxData = value; }
        }

        public static int TxDataLen
        {
            get { return ZalsaraParser.m_txDataLen; }
            set { ZalsaraParser.m_txDataLen = value; }
        }


        public static byte[] TxData
        {
            get { return ZalsaraParser.m_txData; }
            set { ZalsaraParser.m_txData = value; }
        }

        public static IDevice Device
        {
            get { return ZalsaraParser.m_device; }
            set { ZalsaraParser.m_device = value; }
        }


        public static ZalsaraRequest TxMessage
        {
            get { return ZalsaraParser.m_txMessage; }
            set { ZalsaraParser.m_txMessage = value; }
        }

        public static Guid TagID
        {
            get { return ZalsaraParser.m_tagID; }
            set { ZalsaraParser.m_tagID = value; }
        }
        #endregion
        #region initialization
        /// <summary>
        /// Must run before the first CheckData, because RxData starts null and the first STX would
        /// otherwise throw. Allocates fresh buffers and clears the frame state, but leaves
        /// TxMessage and TagID unchanged.
        /// </summary>
        public static void Init()
        {
            ZalsaraParser.State = ZalsaraParserState.Idle;
            ZalsaraParser.BoardDest = 0;
            ZalsaraParser.DeviceDest = 0;
            ZalsaraParser.Len = 0;
            ZalsaraParser.Cmd = 0;
            ZalsaraParser.DataXor = 0;
            ZalsaraParser.RxDataLen = 0;
            ZalsaraParser.RxData = new byte[ZALSARA_MAX_DATA_LEN];
            ZalsaraParser.TxDataLen = 0;
            ZalsaraParser.TxData = new byte[ZALSARA_MAX_DATA_LEN];
            ZalsaraParser.Device = null;
        }
        #endregion


        /// <summary>
        /// Advances the state machine by one byte and stores accepted bytes in RxData. Error has no
        /// case here, so after a fault every byte is ignored until Init or an assignment to State
        /// resets it.
        /// </summary>
        public static void CheckData(byte recData)
        {
            switch (ZalsaraParser.State)
            {
                case ZalsaraParserState.Idle:
                case ZalsaraParserState.MsgComplete:
                    // From Idle or after a finished frame, only STX starts a new frame and any
                    // other byte is dropped. Starting clears the count and the running XOR,
                    // because STX is not part of the checksum.
                    if (recData == ZALSARA_PARSER_STX)
                    {
                        State = ZalsaraParserState.BoardDest;
                        RxDataLen = 0;
                        DataXor = 0;
                        RxData[RxDataLen++] = recData;   //put data to buffer
                    }
                    else
                    {
                        State = ZalsaraParserState.Idle;
                    }
                    break;
                case ZalsaraParserState.BoardDest:
                    BoardDest = recData;
                    DataXor ^= recData;
                    State = ZalsaraParserState.DeviceDest;
                    RxData[RxDataLen++] = recData;   //put data to buffer
                    break;
                case ZalsaraParserState.DeviceDest:
                    DeviceDest = recData;
                    DataXor ^= recData;
                    State = ZalsaraParserState.LenH;
                    RxData[RxDataLen++] = recData;   //put data to buffer
                    break;
                case ZalsaraParserState.LenH:
                    // Assigning here instead of OR-ing discards any length left from an earlier
                    // frame; for example, LenH 0x01 followed by LenL 0x02 gives 258.
                    Len = (ushort)(recData << 8);
                    DataXor ^= recData;
                    State = ZalsaraParserState.LenL;
                    RxData[RxDataLen++] = recData;   //put data to buffer
                    break;
                case ZalsaraParserState.LenL:
                    Len |= recData;
                    DataXor ^= recData;
                    // Lengths whose whole frame (5 header bytes, data, checksum and EOX) could not
                    // fit in the buffer abort the frame.
                    if (Len + 7 <= ZALSARA_MAX_DATA_LEN)
                    {
                        State = ZalsaraParserState.Data;
                        RxData[RxDataLen++] = recData;
                    }
                    else
                    {
                        State = ZalsaraParserState.Error;
                    }
                    break;
                case ZalsaraParserState.Data:
                    // Guards the write below so RxData is never written past its 1024 bytes.
                    if (RxDataLen >= ZALSARA_MAX_DATA_LEN)
                    {
                        State = ZalsaraParserState.Error;
                    }
                    else                          //wait all Data;
                    {
                        // Index 5 is ParserByte.Command, so the first data byte is also kept as
                        // Cmd.
                        if (RxDataLen == 5) Cmd = recData;
                        RxData[RxDataLen++] = recData;
                        DataXor ^= recData;
                        // The header is 5 bytes, so the data ends when the count reaches Len + 5;
                        // with Len 2, bytes go to indices 5 and 6 and the state switches after the
                        // second.
                        if (RxDataLen == (Len + 5)) State = ZalsaraParserState.CheckSum;
                    }
                    break;
                case ZalsaraParserState.CheckSum:
                    // The checksum byte itself is not XORed into DataXor, and on a mismatch it is
                    // not stored.
                    if (DataXor == recData)
                    {
                        RxData[RxDataLen++] = recData;   //put data to buffer
                        State = ZalsaraParserState.Stop;

                    }
                    else
                    {
                        State = ZalsaraParserState.Error;
                        
                    }
                    break;
                case ZalsaraParserState.Stop:
                    // A completed frame holds Len + 7 bytes; with Len 2, EOX lands at index 8 and
                    // RxDataLen ends at 9.
                    if (recData == ZALSARA_PARSER_EOX)
                    {
                        RxData[RxDataLen++] = recData;   //put data to buffer
                        State = ZalsaraParserState.MsgComplete;
                    }
                    else
                    {
                        State = ZalsaraParserState.Error;
                    }
                    break;
            }
        }

        /// <summary>
        /// XORs buffer[1] through buffer[size - 1], skipping STX, which matches the parser's
        /// running DataXor when size is the checksum's index (Len + 5). For example, 02 3E 80 00 01
        /// 05 with size 6 gives 3E^80^00^01^05 = 0xBA.
        /// </summary>
        public static byte CalculateCheckSum(byte[] buffer, int size)
        {
            byte sum = 0;
            for (int i = (int)ParserByte.BoardID; i < size; i++)   //dont xor first byte
            {
                sum = (byte)(sum ^ (byte)buffer[i]);
            }
            return sum;
        }
    }
    /// <summary>
    /// Decoding steps in frame order. A frame ends in MsgComplete or Error, and MsgComplete also
    /// accepts the STX of the next frame.
    /// </summary>
    internal enum ZalsaraParserState
    {
        Idle = 0x00,
        BoardDest = 0x01,
        DeviceDest = 0x02,
        LenH = 0x03,
        LenL = 0x04,
        Data = 0x05,
        CheckSum = 0x06,
        Stop = 0x07,
        MsgComplete = 0x08,
        Error = 0x09


    }
    internal static class Utility
    {
        /// <summary>
        /// Encodes the string as UTF-8 bytes.
        /// </summary>
        internal static byte[] StrToByteArray(string str)
        {
            System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }
        /// <summary>
        /// Reads buffer[0] to buffer[3] as a big-endian 32-bit pattern and reinterprets those bits
        /// as a float, so the buffer needs at least four bytes; for example, 3F 80 00 00 gives 1.0.
        /// </summary>
        internal static float UIntByteToFloat(byte[] buffer)
        {
            float f = 0;
            unsafe
            {
                uint temp = 0;
                // Each mask keeps the shifted byte within its own 8 bits; mixing int and uint
                // widens the expression to long before the cast back to uint.
                temp = (uint)(buffer[0] << 24 & 0xFF000000);
                temp |= (uint)(buffer[1] << 16 & 0x00FF0000);
                temp |= (uint)(buffer[2] << 8 & 0x0000FF00);
                temp |= (uint)(buffer[3] & 0x000000FF);
                f = *(float*)&temp;
            }
            return f;
        }
        /// <summary>
        /// The inverse of UIntByteToFloat: takes the float's raw bits and writes them most
        /// significant byte first; for example, 1.0f gives 3F 80 00 00.
        /// </summary>
        internal static byte[] FloatToUIntByte(float val)
        {
            byte[] result = new byte[4];
            unsafe
            {
                uint temp = *(uint*)&val;

                result[0] = (byte)((temp >> 24) & 0xFF);
                result[1] = (byte)((temp >> 16) & 0xFF);
                result[2] = (byte)((temp >> 8) & 0xFF);
                result[3] = (byte)((temp) & 0xFF);
            }
            return result;
        }
    }
}
