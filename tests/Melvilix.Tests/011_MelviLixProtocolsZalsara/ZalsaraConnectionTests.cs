/*
 * Runs the Zalsara serial connection against a simulated board over a pseudo-terminal pair.
 * ZalsaraLine starts socat and the board process, points the port setting at the host end, and
 * builds the connection with its own event aggregator. It records every DeviceFactoryRequest the
 * connection publishes. The tests share that one line: they write values and read them back, ask a
 * board id that nobody answers, and run a discovery whose factory requests must match the boards
 * the simulator was started with.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using Xunit;

namespace Melvilix.Tests.Zalsara
{
    /// <summary>
    /// A socat pty pair: the connection opens one end, the simulated board (stubs/ZalsaraBoard,
    /// built beside the tests) answers on the other for a Concert KH5 (id 5) and a PELRITO21 (id 9).
    /// The test host runs with the modem-control shim preloaded (Zalsara.targets).
    /// </summary>
    public sealed class ZalsaraLine : IDisposable, IHandle<DeviceFactoryRequest>
    {
        /// <summary>
        /// A fresh folder for each fixture holds the two pty links, so separate runs never share
        /// device paths.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "zalsara-" + Guid.NewGuid().ToString("N"));
        readonly Process m_socat, m_board;
        public readonly ZalsaraConnection Connection;
        public readonly List<DeviceFactoryRequest> Factorized = new List<DeviceFactoryRequest>();

        public ZalsaraLine()
        {
            string host = Path.Combine(m_dir, "host"), board = Path.Combine(m_dir, "board");
            Directory.CreateDirectory(m_dir);
            try
            {
                m_socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={host} pty,raw,echo=0,link={board}") { UseShellExecute = false });
                // Polls for at most 100 × 50 ms, about 5 s, until socat has created both links.
                for (int i = 0; i < 100 && !(File.Exists(host) && File.Exists(board)); i++) Thread.Sleep(50);
                // Each argument is id:type:name:serial, the same four values the discovery test
                // expects in each factory request.
                m_board = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "zalsara_board"),
                    $"{board} 5:12:KH5:SN-0005 9:3:PELRITO21:SN-0009") { UseShellExecute = false });
                // Gives the board a moment to open its end before the connection is created.
                Thread.Sleep(200);
            }
            catch { Dispose(); throw; }
            // Set before the connection is constructed, so the settings already name the host end
            // when it is built.
            MelviLix.Protocols.Zalsara.Properties.Settings.Default.PortName = host;
            var events = new EventAggregator();
            // Subscribing the fixture routes the connection's DeviceFactoryRequest messages into
            // Factorized.
            events.Subscribe(this);
            Connection = new ZalsaraConnection(events);
        }

        /// <summary>
        /// The lock keeps concurrent Handle calls from corrupting the list.
        /// </summary>
        public void Handle(DeviceFactoryRequest message) { lock (Factorized) Factorized.Add(message); }

        public void Dispose()
        {
            // Connection is still null when construction failed and Dispose runs from the catch
            // above.
            Connection?.Disconnect();
            // The board is stopped before socat. A process that has already exited throws
            // InvalidOperationException, which is ignored.
            foreach (var p in new[] { m_board, m_socat }.Where(p => p != null)) { try { p.Kill(); p.WaitForExit(); } catch (InvalidOperationException) { } }
            Directory.Delete(m_dir, true);
        }
    }

    /// <summary>
    /// xUnit runs the tests of one collection one after another, so no two tests drive the single
    /// line at once. The class fixture builds one ZalsaraLine that all of them share.
    /// </summary>
    [Collection("Zalsara")]
    public class ZalsaraConnectionTests : IClassFixture<ZalsaraLine>
    {
        readonly ZalsaraLine m_line;

        public ZalsaraConnectionTests(ZalsaraLine line) { m_line = line; }

        /// <summary>
        /// Sends one request and unwraps the event args its response carries; each caller casts
        /// them to the type it expects.
        /// </summary>
        async Task<EventArgs> Ask(ConnectionRequest request)
        {
            var response = await m_line.Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(request);
            return ((KarbusResponce)response).Args;
        }

        [Fact]
        public async Task RequestInvokerAsync_ReturnsWhatTheBoardKeeps()
        {
            // Each write is awaited, so the board has stored it before the reads below run.
            await Ask(ZalsaraRequestFactory.DspSetParameter(5, 1, 20, 0.75f));
            await Ask(ZalsaraRequestFactory.MicroSavePreset(5, 3, "Live"));
            await Ask(ZalsaraRequestFactory.V1000SetMode(5, 1));
            await Ask(ZalsaraRequestFactory.V1000SetDelay(5, 300, 20));
            await Ask(ZalsaraRequestFactory.AdcWrite(5, 1, 2, 0x35A2));
            var kpot = Enumerable.Range(1, 32).Select(i => (byte)i).ToArray();
            var written = Assert.IsType<ExportFactoryPresetCompletedEventArgs>(await Ask(ZalsaraRequestFactory.V2.WriteKPotConfiguration(5, kpot)));

            // Reads back the same board, parameter, slot, channel and configuration the writes
            // used.
            var value = (ParamValueEventArgs)await Ask(ZalsaraRequestFactory.DspGetParameter(5, 1, 20));
            var name = (PresetNameLoadedEventArgs)await Ask(ZalsaraRequestFactory.MicroGetPresetName(5, 3));
            var validity = (PresetValidityCompletedEventArgs)await Ask(ZalsaraRequestFactory.MicroCheckPresetValidity(5, 3));
            var mode = (GetV1000ModeCompletedEventArgs)await Ask(ZalsaraRequestFactory.V1000GetMode(5));
            var delay = (GetV1000DelayCompletedEventArgs)await Ask(ZalsaraRequestFactory.V1000GetDelay(5));
            var adc = (AdcReadCompletedEventArgs)await Ask(ZalsaraRequestFactory.AdcRead(5, 1, 2));
            var read = (ExportFactoryPresetCompletedEventArgs)await Ask(ZalsaraRequestFactory.V2.ReadKPotConfiguration(5));

            // The ADC value comes back as 0x5A2, which is the written 0x35A2 with its top four
            // bits cleared.
            Assert.Equal(new object[] { 0.75f, "Live", 1, 1, 300, 20, 3, 0x5A2 },
                         new object[] { value.Value, name.Name, validity.Validity, mode.Mode, delay.Delay, delay.Delay1, adc.Channel, adc.Value });
            Assert.Equal(kpot, read.PayLoad);
            // Every response, writes and reads alike, must carry a Result of 0.
            Assert.All(new[] { value.Result, name.Result, validity.Result, mode.Result, delay.Result, adc.Result, written.Result, read.Result }, r => Assert.Equal(0, r));
        }

        [Fact]
        public async Task RequestInvokerAsync_SilentBoardEndsInFailureAfterTimeout()
        {
            var watch = Stopwatch.StartNew();
            // Board id 7 is not among the simulated boards, so nothing answers.
            var response = await m_line.Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(ZalsaraRequestFactory.GetMcuFirmwareVersion(7));

            // The failure only arrives after at least 250 ms of waiting.
            Assert.True(watch.ElapsedMilliseconds >= 250, watch.ElapsedMilliseconds.ToString());
            // The failure result still names the board id that was asked.
            Assert.Equal(ZalsaraProtocolManager.ZALSARA_ERROR, response.Parameters[ZalsaraAvailableParameters.Result]);
            Assert.Equal(7, response.Parameters[ZalsaraAvailableParameters.BoardID]);
        }

        [Fact]
        public void Discovery_HandsEachAnsweringBoardToTheDeviceFactory()
        {
            var progress = new List<double>();
            var finished = new ManualResetEventSlim();
            // A progress value of 0 is taken as the end of the scan and sets the event the test
            // waits on; the maximum must have reached 100 before that.
            m_line.Connection.DiscoveryProgressChanged += (s, e) => { progress.Add(e.Value); if (e.Value == 0) finished.Set(); };

            m_line.Connection.Discovery();

            // Allows up to 90 seconds for the whole scan.
            Assert.True(finished.Wait(TimeSpan.FromSeconds(90)));
            Assert.Equal(100.0, progress.Max());
            // Only FactorizeDevice requests count. Each row also checks that the request hands
            // over this very connection instance.
            var boards = m_line.Factorized.Where(r => r.Command == DeviceFactoryAvailableCommand.FactorizeDevice)
                .Select(r => new object[] { r.Parameters[DeviceFactoryAvailableParameters.ID], r.Parameters[DeviceFactoryAvailableParameters.Type],
                                           r.Parameters[DeviceFactoryAvailableParameters.Name], r.Parameters[DeviceFactoryAvailableParameters.SerialNumber],
                                           ReferenceEquals(r.Parameters[DeviceFactoryAvailableParameters.Connection], m_line.Connection) });
            // The rows must come in this order, board 5 before board 9.
            Assert.Equal(new[] { new object[] { 5, 12, "KH5", "SN-0005", true }, new object[] { 9, 3, "PELRITO21", "SN-0009", true } }, boards);
        }
    }
}
