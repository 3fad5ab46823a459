/*
 * Pins the Zalsara protocol manager to byte-exact frames. Build creates one request per family,
 * and Convert's output is compared with a hex frame written out in full. ConvertBack is fed
 * replies assembled by Reply, and the tests check the resulting status, parameters and typed event
 * args. Those replies include split, corrupted, start-less and empty input. Every test passes a
 * request to Convert before calling ConvertBack on the same manager, because a reply is read
 * against the pending request. The timeout test shows this: an empty stream still yields that
 * request's command and board. Discovery is covered from the request list for each address through
 * to folding one board's replies into discovery args.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using Xunit;

namespace Melvilix.Tests.Zalsara
{
    // The protocol's parser state is static: every test that converts runs in this collection.
    [Collection("Zalsara")]
    public class ZalsaraProtocolTests
    {
        /// <summary>
        /// Takes two-digit hex bytes separated by single spaces; a doubled or trailing space would
        /// give an empty token, and ToByte would throw on it.
        /// </summary>
        static byte[] Hex(string s) => s.Split(' ').Select(b => System.Convert.ToByte(b, 16)).ToArray();

        // A board's reply frame: 02 | board | group | lenH lenL | cmd+data | XOR | 04.
        static byte[] Reply(int board, byte group, params byte[] cmdAndData)
        {
            // The length counts only the command and data bytes, high byte first; the cast keeps
            // the low byte, so 5 bytes give 00 05 and 256 give 01 00.
            var f = new List<byte> { 2, (byte)board, group, (byte)(cmdAndData.Length >> 8), (byte)cmdAndData.Length };
            f.AddRange(cmdAndData);
            // The XOR starts at 0 and covers everything after the 02 start byte. For Reply(5,
            // 0x80, 0x80, 1, 4): 05^80^00^03^80^01^04 = 03.
            f.Add(f.Skip(1).Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            f.Add(4);
            return f.ToArray();
        }

        static ConnectionRequest Build(string family)
        {
            switch (family)
            {
                case "DspSetParameter": return ZalsaraRequestFactory.DspSetParameter(5, 0, 10, 1.0f);
                case "SetParameterRequest": return ZalsaraRequestFactory.SetParameterRequest(5, 10, 1, -2.5f);
                case "DspGetParameterInfo": return ZalsaraRequestFactory.DspGetParameterInfo(5, 1, 3);
                case "MicroSavePreset": return ZalsaraRequestFactory.MicroSavePreset(1, 2, "Ab");
                case "GetMcuFirmwareVersion": return ZalsaraRequestFactory.GetMcuFirmwareVersion(5);
                case "V1000SetDelay": return ZalsaraRequestFactory.V1000SetDelay(1, 300, 20);
                case "LcdOn": return ZalsaraRequestFactory.LcdOn(1, 1);
                case "LcdWrite": return ZalsaraRequestFactory.LcdWrite(1, 0x10, 0x1234);
                case "AdcRead": return ZalsaraRequestFactory.AdcRead(1, 2, 3);
                case "EEPWriteBlock": return ZalsaraRequestFactory.EEPWriteBlock(1, 0x4039, new byte[] { 1, 2 }, 2);
                case "Eep2ReadBlk": return ZalsaraRequestFactory.Eep2ReadBlk(1, 0x0120, 8);
                case "FlashReadBlk": return ZalsaraRequestFactory.FlashReadBlk(1, 0x0100, 16);
                default: return ZalsaraRequestFactory.V2.PresetsReadHeader(1, 3);
            }
        }

        /// <summary>
        /// Floats travel big-endian in IEEE 754 form, so the 1.0f in DspSetParameter appears as 3F
        /// 80 00 00 and -2.5f as C0 20 00 00.
        /// </summary>
        [Theory]
        [InlineData("DspSetParameter", "02 05 87 00 06 97 0A 3F 80 00 00 A6 04")]
        [InlineData("SetParameterRequest", "02 05 86 00 06 97 0A C0 20 00 00 F8 04")]
        [InlineData("DspGetParameterInfo", "02 05 86 00 02 96 03 14 04")]
        [InlineData("MicroSavePreset", "02 01 80 00 05 93 02 41 62 00 36 04")]
        [InlineData("GetMcuFirmwareVersion", "02 05 80 00 01 80 04 04")]
        [InlineData("V1000SetDelay", "02 01 8A 00 05 92 01 2C 00 14 25 04")]
        [InlineData("LcdOn", "02 01 81 00 02 90 01 13 04")]
        [InlineData("LcdWrite", "02 01 81 00 04 82 10 12 34 30 04")]
        [InlineData("AdcRead", "02 01 85 00 03 81 02 03 07 04")]
        [InlineData("EEPWriteBlock", "02 01 84 00 06 88 00 40 39 01 02 71 04")]
        [InlineData("Eep2ReadBlk", "02 01 84 00 05 90 00 01 20 08 39 04")]
        [InlineData("FlashReadBlk", "02 01 8B 00 05 87 00 01 00 10 19 04")]
        [InlineData("PresetsReadHeader", "02 01 8D 00 02 91 03 1C 04")]
        public void Convert_EncodesEachRequestFamilyAsOneFrame(string family, string frame)
        {
            var stream = (MemoryStream)new ZalsaraProtocolManager().Convert(Build(family));

            Assert.Equal(Hex(frame), stream.ToArray());
        }

        [Theory]
        [InlineData("Preset_Write")]
        [InlineData("Preset_Write_PayLoad")]
        public void Convert_PresetWriteLengthCarriesIntoTheHighByte(string command)
        {
            // 254 is chosen so that, with the command and the address byte, the length reaches 256
            // and spills into the high byte.
            var data = new byte[254];
            var request = command == "Preset_Write" ? ZalsaraRequestFactory.V2.PresetsWrite(1, 3, data) : ZalsaraRequestFactory.V2.PresetsWritePayload(1, 3, data);

            var frame = ((MemoryStream)new ZalsaraProtocolManager().Convert(request)).ToArray();

            // 254 data bytes plus the command and the address: 256, 0x0100.
            Assert.Equal(new byte[] { 0x01, 0x00 }, frame.Skip(3).Take(2));
            // Nine framing bytes surround the data: start, board, group, two length bytes,
            // command, address, checksum and end.
            Assert.Equal(9 + data.Length, frame.Length);
        }

        [Fact]
        public void ConvertBack_ReplyCarriesValueAndTypedArgs()
        {
            var pm = new ZalsaraProtocolManager();
            var request = ZalsaraRequestFactory.DspGetParameter(5, 0, 10);
            // Convert is called only to make this request the pending one, since ConvertBack reads
            // the reply against it.
            pm.Convert(request);

            var status = pm.ConvertBack(new MemoryStream(Reply(5, 0x87, 0x98, 0x3F, 0xC0, 0x00, 0x00)), out var response);

            Assert.Equal(ProtocolManagerStatus.Complete, status);
            var karbus = Assert.IsAssignableFrom<KarbusResponce>(response);
            Assert.Equal(5, karbus.Parameters[ZalsaraAvailableParameters.BoardID]);
            var args = Assert.IsType<ParamValueEventArgs>(karbus.Args);
            // The four bytes 3F C0 00 00 are read as the float 1.5f, and the reply carries the
            // request's TagID.
            Assert.Equal(new object[] { 0, 0, 10, 1.5f, request.TagID }, new object[] { args.Result, args.DspID, args.Id, args.Value, args.TagId });
        }

        [Fact]
        public void ConvertBack_SplitReplyIsPendingThenComplete()
        {
            var pm = new ZalsaraProtocolManager();
            pm.Convert(ZalsaraRequestFactory.V1000GetDelay(1));
            var reply = Reply(1, 0x8A, 0x93, 0x01, 0x2C, 0x00, 0x14);

            // Five bytes end right after the length field, so the manager has to hold them and
            // report WaitingData until the rest arrives.
            var first = pm.ConvertBack(new MemoryStream(reply.Take(5).ToArray()), out _);
            var second = pm.ConvertBack(new MemoryStream(reply.Skip(5).ToArray()), out var response);

            Assert.Equal(ProtocolManagerStatus.WaitingData, first);
            Assert.Equal(ProtocolManagerStatus.Complete, second);
            var args = Assert.IsType<GetV1000DelayCompletedEventArgs>(((ZalsaraResponce)response).Args);
            Assert.Equal(new[] { 0, 300, 20 }, new[] { args.Result, args.Delay, args.Delay1 });
        }

        [Theory]
        [InlineData("Eep2ReadBlk")]
        [InlineData("FlashReadBlk")]
        public void ConvertBack_BlockReadStartingWithNonzeroDataIsSuccess(string family)
        {
            var pm = new ZalsaraProtocolManager();
            var request = Build(family);
            var frame = ((MemoryStream)pm.Convert(request)).ToArray();
            // frame[9] is the count byte of the request built by Build (8 for Eep2ReadBlk, 16 for
            // FlashReadBlk), so the reply carries exactly as many bytes as were asked for.
            // Starting at 0x5A makes the first data byte nonzero.
            var data = Enumerable.Range(0x5A, frame[9]).Select(b => (byte)b).ToArray();

            // The reply copies the request's group (frame[2]) and command (frame[5]), so only the
            // data differs from a matching answer.
            pm.ConvertBack(new MemoryStream(Reply(1, frame[2], new[] { frame[5] }.Concat(data).ToArray())), out var response);

            Assert.Equal(0, response.Parameters[ZalsaraAvailableParameters.Result]);
            Assert.Equal(data, response.Parameters[ZalsaraAvailableParameters.BytesDataStream]);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConvertBack_BadChecksumOrNoStartByteIsMiss(bool badChecksum)
        {
            var pm = new ZalsaraProtocolManager();
            pm.Convert(ZalsaraRequestFactory.GetMcuFirmwareVersion(5));
            var reply = Reply(5, 0x80, 0x80, 1, 4);
            // Flips every bit of the checksum byte, which sits just before the 04 end byte.
            if (badChecksum) reply[reply.Length - 2] ^= 0xFF;

            // The other case drops the 02 start byte; both corruptions must give Error and a null
            // response.
            var status = pm.ConvertBack(new MemoryStream(badChecksum ? reply : reply.Skip(1).ToArray()), out var response);

            Assert.Equal(ProtocolManagerStatus.Error, status);
            Assert.Null(response);
        }

        [Theory]
        [InlineData("Get_Micro_Fw")]
        [InlineData("Get_Parameter")]
        [InlineData("Get_V1000_PresetId")]
        public void ConvertBack_TimeoutGivesFailureResult(string command)
        {
            var pm = new ZalsaraProtocolManager();
            pm.Convert(command == "Get_Micro_Fw" ? ZalsaraRequestFactory.GetMcuFirmwareVersion(5)
                     : command == "Get_Parameter" ? ZalsaraRequestFactory.DspGetParameter(5, 1, 7)
                     : ZalsaraRequestFactory.V1000GetPreset(5));

            // Stream.Null yields no bytes, which stands for a board that never answers. The result
            // is still Complete, with the failure result code, the pending command and the board
            // ID.
            var status = pm.ConvertBack(Stream.Null, out var response);

            Assert.Equal(ProtocolManagerStatus.Complete, status);
            Assert.Equal(command, response.Command);
            Assert.Equal(ZalsaraProtocolManager.ZALSARA_ERROR, response.Parameters[ZalsaraAvailableParameters.Result]);
            Assert.Equal(5, response.Parameters[ZalsaraAvailableParameters.BoardID]);
        }

        [Fact]
        public void GetDiscoveryRequests_AsksEveryAddressForHeaderFirmwareAndSerial()
        {
            var requests = new ZalsaraProtocolManager().GetDiscoveryRequests();

            Assert.Equal(250, requests.Count);
            // Each address gets three requests, and all three share one TagID that differs from
            // the next address's, so one board's replies can be grouped together.
            var board7 = requests[7].ToList();
            Assert.Equal(new[] { "EEP_ReadBlk", "Get_Micro_Fw", "EEP_ReadBlk" }, board7.Select(r => r.Command));
            Assert.Single(board7.Select(r => r.TagID).Distinct());
            Assert.NotEqual(board7[0].TagID, requests[8].First().TagID);
            Assert.Equal(Hex("02 07 84 00 05 87 00 40 00 40 01 04"), ((MemoryStream)new ZalsaraProtocolManager().Convert(board7[0])).ToArray());
        }

        [Fact]
        public void GetDiscoveryResponce_FoldsOneBoardsRepliesIntoDiscoveryEventArgs()
        {
            var pm = new ZalsaraProtocolManager();
            // The header is 64 bytes, with "KH5" at offset 7 and the bytes 12, 2, 5 at offsets 56
            // to 58. The final assertion expects 12 as the type and 2.5 as the DSP firmware
            // version.
            var header = new byte[64];
            System.Text.Encoding.ASCII.GetBytes("KH5").CopyTo(header, 7);
            header[56] = 12; header[57] = 2; header[58] = 5;
            var serial = new byte[11];
            System.Text.Encoding.ASCII.GetBytes("SN-0042").CopyTo(serial, 0);
            // The replies line up with the discovery request order: header block, firmware version
            // 1.4, then an 11-byte serial block that is zero-padded after "SN-0042".
            var replies = new[] { Reply(7, 0x84, new byte[] { 0x87 }.Concat(header).ToArray()), Reply(7, 0x80, 0x80, 1, 4), Reply(7, 0x84, new byte[] { 0x87 }.Concat(serial).ToArray()) };

            // Each request is converted just before its own reply is parsed, so the pending
            // request always matches the reply at the same index.
            var responses = pm.GetDiscoveryRequests()[7].Select((request, i) =>
            {
                pm.Convert(request);
                Assert.Equal(ProtocolManagerStatus.Complete, pm.ConvertBack(new MemoryStream(replies[i]), out var r));
                return r;
            }).ToList();
            var fold = pm.GetDiscoveryResponce(responses);

            Assert.Equal(ProtocolManagerGenericCommand.DiscoveryCommand, fold.Command);
            Assert.Equal(7, fold.Parameters[ProtocolManagerGenericParameter.BoardID]);
            // As the device model does (BRD28KBaseModel.Karbus.cs): rewrap under the Karbus name and factorize.
            var args = Assert.IsType<DiscoveryEventArgs>(KarbusEventArgsFactory.Factorize(new KarbusResponce { Command = fold.Command, Parameters = fold.Parameters }));
            Assert.Equal(new object[] { 0, 12, "KH5", "SN-0042", new Version(1, 4), new Version(2, 5) },
                         new object[] { args.Result, args.Type, args.Name, args.SerialNumber, args.McuFirmwareVersion, args.DspFirmwareVersion });
        }
    }
}
