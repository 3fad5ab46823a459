/*
 * Drives USBManager and ConnectionUSB through the kasigmalib library, with simulated boards
 * described by KASLIB_SIM_BOARDS. The constructor registers a callback that collects every
 * returned ProtocolUSB in a blocking queue, and Dispose removes it. Run queues one command and
 * waits for the reply bearing that command name. The second test builds a ConnectionUSB with a
 * substituted IoC lookup and collects DeviceFactoryRequest messages through an EventAggregator
 * subscriber, expecting one request per board. It then clears the board list and expects the
 * not-found path.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Events;
using MelviLix.Connection.USB;
using Xunit;

namespace Melvilix.Tests.USB
{
    /// <summary>
    /// USBManager and ConnectionUSB against libkasigmalib.so (stubs/kasigmalib) with two simulated boards.
    /// The connection's protocol manager makes a WinForms window: run under xvfb-run.
    /// </summary>
    public class USBTests : IDisposable
    {
        /// <summary>
        /// Collects the factory requests in a blocking queue so the test can wait for each with a
        /// timeout.
        /// </summary>
        class FactoryProbe : IHandle<DeviceFactoryRequest>
        {
            public readonly BlockingCollection<DeviceFactoryRequest> Requests = new BlockingCollection<DeviceFactoryRequest>();
            public void Handle(DeviceFactoryRequest message) { Requests.Add(message); }
        }

        readonly BlockingCollection<ProtocolUSB> results = new BlockingCollection<ProtocolUSB>();
        /// <summary>
        /// Kept in a field so the same delegate instance can be removed in Dispose;
        /// USBManager.Callback is static, so a leftover subscription would feed later tests.
        /// </summary>
        readonly ReadCallback callback;

        public USBTests()
        {
            // Set before each test because the second test clears it. The expected discovery data
            // shows how "4,2.3,PICCOLO" reads: bytes 4, 2, 3 and the name PICCOLO.
            Environment.SetEnvironmentVariable("KASLIB_SIM_BOARDS", "4,2.3,PICCOLO;8,1.0,KRM33");
            callback = p => results.Add((ProtocolUSB)p);
            USBManager.Callback += callback;
        }

        public void Dispose() { USBManager.Callback -= callback; }

        object[] Run(string command, params object[] parameters)
        {
            USBManager.AddToQueue(new ProtocolUSB { Command = command, Params = parameters });
            ProtocolUSB result;
            // Replies to other commands are skipped. Each take waits up to 10 seconds, and a
            // timeout fails with the command name as the message.
            do Assert.True(results.TryTake(out result, 10000), command);
            while (result.Command != command);
            return result.Params;
        }

        [Fact]
        public void CommandsReachTheBoardsAndAnswerWhatTheyHold()
        {
            Assert.Equal(0, Run("Open")[0]);
            var discovery = Run("Discovery");
            // The reply carries 0 and a byte board count of 2, then a list of three-byte arrays
            // and a list of names, one entry per board in the order given.
            Assert.Equal(new object[] { 0, (byte)2 }, discovery.Take(2));
            Assert.Equal(new[] { "4 2 3", "8 1 0" }, ((List<byte[]>)discovery[2]).Select(g => g[0] + " " + g[1] + " " + g[2]));
            Assert.Equal(new[] { "PICCOLO", "KRM33" }, (List<string>)discovery[3]);

            // USBManager runs the other board commands only for an IDevice, and no IDevice loads under
            // Mono (its events carry WPF types); Set_Parameter answers with the library's result.
            Assert.Equal(new object[] { null, 0, 0, 7, 3.5f }, Run("Set_Parameter", null, 1, 0, 7, 3.5f));
            Assert.Equal(1, Run("Set_Parameter", null, 2, 0, 7, 1f)[1]);
        }

        [Fact]
        public void DiscoveryOpensTheLibraryAndAsksTheFactoryForEachBoard()
        {
            // Closing first means the connection's discovery has to open the library itself.
            Run("Close");
            var events = new EventAggregator();
            var probe = new FactoryProbe();
            events.Subscribe(probe);
            var getInstance = IoC.GetInstance;
            // The override lasts only for the constructor, handing ConnectionUSB a fresh
            // ProtocolManagerUSB, and passes every other lookup to the saved function. The finally
            // block restores it even if construction throws.
            IoC.GetInstance = (service, key) => service == typeof(ProtocolManagerUSB) ? new ProtocolManagerUSB() : getInstance(service, key);
            ConnectionUSB connection;
            try { connection = new ConnectionUSB(events, null); }
            finally { IoC.GetInstance = getInstance; }

            var completed = new BlockingCollection<DiscoveryError>();
            connection.DiscoveryCompleted += (s, e) => completed.Add(e.Error);
            connection.Discovery();
            // Select is lazy; ToArray forces exactly two takes, one per board, each waiting up to
            // 10 seconds.
            var requests = Enumerable.Range(0, 2).Select(i =>
            {
                DeviceFactoryRequest request;
                Assert.True(probe.Requests.TryTake(out request, 10000));
                return request;
            }).ToArray();
            Assert.True(connection.IsConnected);
            // IDs follow discovery order, 0 for the first board and 1 for the second.
            Assert.Equal(new[] { "4 PICCOLO 0", "8 KRM33 1" }, requests.Select(r => string.Join(" ", r.Parameters[DeviceFactoryAvailableParameters.Type],
                r.Parameters[DeviceFactoryAvailableParameters.Name], r.Parameters[DeviceFactoryAvailableParameters.ID])));
            Assert.All(requests, r => Assert.Same(connection, r.Parameters[DeviceFactoryAvailableParameters.Connection]));

            Environment.SetEnvironmentVariable("KASLIB_SIM_BOARDS", null);
            // Draining the queue keeps the wait below from taking an earlier two-board Discovery
            // reply.
            while (results.TryTake(out _)) { }
            connection.Discovery();
            // The library now sees no boards, so the count byte is 0, and discovery must end with
            // DeviceNotFound and no factory request.
            Assert.Equal((byte)0, Run("Discovery")[1]);
            DiscoveryError error;
            Assert.True(completed.TryTake(out error, 10000));
            Assert.Equal(DiscoveryError.DeviceNotFound, error);
            Assert.Empty(probe.Requests);
        }
    }
}
