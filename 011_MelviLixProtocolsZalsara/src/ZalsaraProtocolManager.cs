/*
 * Adapts Zalsara requests and replies to the connection framework's protocol-manager contract.
 * Convert encodes a request into a stream and resets the shared static ZalsaraParser so the reply
 * is decoded from a clean state. ConvertBack then feeds incoming bytes into that parser and
 * decodes the completed frame. Because the parser is static, only one exchange can be in flight at
 * a time, and Convert must come before the ConvertBack calls for its reply. Discovery sends three
 * requests to each of 250 board indices and merges each board's replies into one generic response.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Core.Framework.Services.Events;
using Core.Framework.Services.Connection;
using Core.Framework.Utility;
namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// The MEF exports register this manager under its own type and under both protocol-manager
    /// contracts.
    /// </summary>
    [Export(typeof(ZalsaraProtocolManager))]
    [Export(typeof(IProtocolManager))]
    [Export(typeof(IProtocolManager<ConnectionRequest, ConnectionResponse>))]
    public class ZalsaraProtocolManager : IProtocolManager<ConnectionRequest, ConnectionResponse>
    {
        /// <summary>
        /// Reported as the Result of every discovery response.
        /// </summary>
        public static readonly int ZALSARA_OK = 0;
        public static readonly int ZALSARA_ERROR = 1;



        /// <summary>
        /// Each entry pairs the encoded bytes with the request they came from. Convert replaces
        /// the entry on every call, so only the latest request is kept.
        /// </summary>
        private List<Tuple<byte[], ZalsaraRequest>> m_pendingRequest = new List<Tuple<byte[], ZalsaraRequest>>();




        public ZalsaraProtocolManager()
        {
        }

        /// <summary>
        /// Encodes a request and prepares the shared static parser for its reply. Requests that are
        /// not ZalsaraRequest become null before encoding.
        /// </summary>
        public Stream Convert(ConnectionRequest message)
        {
            ZalsaraRequest request = message as ZalsaraRequest;
            byte[] byteRequest = ProtocolToByteConverter.Convert(request);
            MemoryStream ms = new MemoryStream(byteRequest);

            m_pendingRequest.Clear();
            m_pendingRequest.Add(new Tuple<byte[], ZalsaraRequest>(byteRequest, request));

            // Resets the parser before the reply arrives, which drops any partial frame or Error
            // state from an earlier exchange. Init also replaces TxData, so the TxData assignment
            // must come after it.
            ZalsaraParser.Init();
            ZalsaraParser.TxMessage = request;
            ZalsaraParser.TxData = byteRequest;
            // Offsets 1 and 2 of the encoded request hold the board and device bytes, so the
            // request must be at least 3 bytes long; CheckData overwrites both with the reply's
            // own header bytes.
            ZalsaraParser.BoardDest = byteRequest[(int)ZalsaraParser.ParserByte.BoardID];
            ZalsaraParser.DeviceDest = byteRequest[(int)ZalsaraParser.ParserByte.DeviceID];
            return ms;
        }


        /// <summary>
        /// Feeds the stream into the parser one byte at a time. It returns Complete (reply) for the
        /// first frame that completes and decodes, and Error (miss) for a frame that completes but
        /// does not decode or for a parser error. It returns WaitingData (pending) while a frame is
        /// still part way through, so a reply can arrive split over several calls.
        /// </summary>
        public ProtocolManagerStatus ConvertBack(Stream stream, out ConnectionResponse protocol)
        {
            protocol = null;

            // Stream.Null is compared by reference; for it, the decoder receives an empty array
            // instead of parser output.
            if (stream != Stream.Null)
            {
                byte[] data = Utilits.StreamToBytes(stream);

                for (int i = 0; i < data.Count(); i++)
                {
                    // Any bytes after the first completed frame in the same read are never fed to
                    // the parser.
                    ZalsaraParser.CheckData(data[i]);
                    if (ZalsaraParser.State == ZalsaraParserState.MsgComplete)
                    {
                        // Copies only RxDataLen bytes, because RxData is the fixed 1024-byte
                        // buffer.
                        byte[] tempData = new byte[ZalsaraParser.RxDataLen];
                        Array.Copy(ZalsaraParser.RxData, 0, tempData, 0, ZalsaraParser.RxDataLen);
                        var karReply = ByteToProtocolConverter.Convert(tempData);
                        if (karReply != null)
                        {
                            protocol = karReply;
                            return ProtocolManagerStatus.Complete;
                        }
                        else
                        {
                            return ProtocolManagerStatus.Error;
                        }
                    }
                    else if (ZalsaraParser.State == ZalsaraParserState.Error)
                    {
                        return ProtocolManagerStatus.Error;
                    }
                }
                // Reached only when no frame completed. Idle means no STX was seen; MsgComplete or
                // Error can only remain from an earlier call, as with an empty read. All three
                // report Error instead of WaitingData.
                if ((ZalsaraParser.State == ZalsaraParserState.Idle) || (ZalsaraParser.State == ZalsaraParserState.MsgComplete) || (ZalsaraParser.State == ZalsaraParserState.Error))
                {
                    return ProtocolManagerStatus.Error;
                }
                else
                {
                    return ProtocolManagerStatus.WaitingData;
                }
            }
            else
            {
                var karReply = ByteToProtocolConverter.Convert(new byte[] { });
                if (karReply != null)
                {
                    protocol = karReply;
                    return ProtocolManagerStatus.Complete;
                }
                else
                {
                    return ProtocolManagerStatus.Error;
                }
            }
        }

        public bool CanConvert(ConnectionRequest request)
        {
            // Accepts only ZalsaraRequest instances; null is rejected because is returns false for
            // it.
            if (request is ZalsaraRequest)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Accepts any MemoryStream without examining its bytes and refuses all other stream types.
        /// </summary>
        public bool CanConvertBack(Stream responce)
        {
            MemoryStream ms = responce as MemoryStream;
            if (ms != null)
            {
                byte[] data = ms.ToArray();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds one entry per board index from 0 to 249, keyed by the boxed int; the three
        /// requests in an entry share one fresh Guid.
        /// </summary>
        public Dictionary<object, IEnumerable<ConnectionRequest>> GetDiscoveryRequests()
        {
            Dictionary<object, IEnumerable<ConnectionRequest>> result = new Dictionary<object, IEnumerable<ConnectionRequest>>();
            for (int item = 0; item < 250; item++)
            {
                var requests = new List<ConnectionRequest>();
                var requestTagId = Guid.NewGuid();

                requests.Add(ZalsaraRequestFactory.GetDeviceHeader(item, requestTagId));
                requests.Add(ZalsaraRequestFactory.GetMcuFirmwareVersion(item, requestTagId));
                requests.Add(ZalsaraRequestFactory.GetSerialNumber(item, requestTagId));

                result.Add(item, requests);
            }

            return result;
        }

        public ConnectionResponse GetDiscoveryResponce(IEnumerable<ConnectionResponse> responces)
        {
            ConnectionResponse result = new ConnectionResponse();

            // The board id comes from the first response. An empty sequence makes FirstOrDefault
            // return null, so this line throws, and the stored value must be an int to unbox.
            int boardId = (int)responces.FirstOrDefault().Parameters[ProtocolManagerGenericParameter.BoardID];
            string type = String.Empty;
            // These defaults are returned for any reply that is missing: type -1, empty name and
            // serial number, and 0.0 versions.
            int zalsaraType = -1;
            Version dspFwVersion = new Version();
            Version fwVersion = new Version();
            string serialNumber = String.Empty;

            // When several replies carry the same field, the last one processed wins.
            foreach (ConnectionResponse item in responces)
            {
                switch (item.Command)
                {
                    case "EEP_ReadBlk":
                        // EEP_ReadBlk replies are told apart by the address read. The device
                        // header address fills type, name and DSP firmware version, 0x6000 fills
                        // the serial number, and any other address is ignored.
                        if ((ushort)item.Parameters[ZalsaraAvailableParameters.Address] == ZalsaraParser.KASLIB_EEP_ZP_DATA_ADDR)
                        {
                            KarbusEventArgsFactory.GetDeviceHeaderResponse(item as ZalsaraResponce, out zalsaraType, out type, out dspFwVersion);
                        }
                        else if ((ushort)item.Parameters[ZalsaraAvailableParameters.Address] == 0x6000)
                        {
                            KarbusEventArgsFactory.GetSerialNumberResponse(item as ZalsaraResponce, out serialNumber);
                        }
                        break;
                    case "Get_Micro_Fw":
                        KarbusEventArgsFactory.GetMcuFirmwareVersionResponse(item as ZalsaraResponce, out fwVersion);
                        break;
                    default:
                        break;
                }
            }

            result.Command = ProtocolManagerGenericCommand.DiscoveryCommand;
            // Result is ZALSARA_OK even when some replies were missing.
            result.Parameters.Add(ProtocolManagerGenericParameter.Result, ZALSARA_OK);
            result.Parameters.Add(ProtocolManagerGenericParameter.BoardID, boardId);

            result.Parameters.Add(ProtocolManagerGenericParameter.Type, zalsaraType);
            result.Parameters.Add(ProtocolManagerGenericParameter.Name, type);
            result.Parameters.Add(ProtocolManagerGenericParameter.SerialNumber, serialNumber);

            result.Parameters.Add(ZalsaraAvailableParameters.FirmwareVersion, fwVersion);
            result.Parameters.Add(ZalsaraAvailableParameters.DspFirmwareVersion, dspFwVersion);
            return result;
        }
    }
}
