using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using Core.Framework.Utility;
using MelviLix.Protocols.Zalsara.Properties;

namespace MelviLix.Protocols.Zalsara
{
    /// <summary>
    /// Carries Zalsara frames to the boards over the serial line (the FTDI virtual COM port named
    /// by Settings.PortName, at Settings.BaudRate). One request is on the line at a time: the
    /// protocol's parser state is shared by every instance.
    /// </summary>
    [Export(typeof(IRemotableConnection))]
    public class ZalsaraConnection : ConnectionBase2
    {
        private static readonly object m_line = new object();

        private readonly IEventAggregator m_events;
        // The bus of this connection's replies, to which the devices it builds subscribe.
        private readonly IEventAggregator m_bus = new EventAggregator();
        private readonly ZalsaraProtocolManager m_protocolManager = new ZalsaraProtocolManager();
        private SerialPort m_port;

        [ImportingConstructor]
        public ZalsaraConnection(IEventAggregator events)
        {
            m_events = events;
        }

        public override string Name
        {
            get { return "Connection Zalsara"; }
        }

        public override bool IsConnected
        {
            get { return m_port != null && m_port.IsOpen; }
        }

        public override void Connect()
        {
            lock (m_line)
            {
                if (IsConnected) return;
                var port = new SerialPort(Settings.Default.PortName, Settings.Default.BaudRate);
                port.Open();
                m_port = port;
            }
        }

        public override void Disconnect()
        {
            lock (m_line)
            {
                if (m_port != null) m_port.Close();
                m_port = null;
            }
        }

        /// <summary>
        /// The Zalsara devices send through the RequestInvoker forms; the requests published on the
        /// aggregator are the USB devices', so this connection does not subscribe to them.
        /// </summary>
        public override void Handle(ConnectionRequest message)
        {
        }

        /// <summary>
        /// Writes the request's frame and reads until a reply decodes; a bad frame or no answer
        /// within the request's timeout gives the protocol's failure result (ConvertBack on
        /// Stream.Null).
        /// </summary>
        public override TResponce RequestInvoker<TRequest, TResponce>(TRequest request)
        {
            lock (m_line)
            {
                if (!IsConnected) Connect();
                ConnectionResponse response;
                var frame = Utilits.StreamToBytes(m_protocolManager.Convert(request));
                m_port.DiscardInBuffer();
                m_port.Write(frame, 0, frame.Length);

                var deadline = DateTime.UtcNow.AddMilliseconds(TimeoutOf(request.TimeOut));
                var buffer = new byte[1024];
                for (int left; (left = (int)(deadline - DateTime.UtcNow).TotalMilliseconds) > 0; )
                {
                    m_port.ReadTimeout = left;
                    int count;
                    try { count = m_port.Read(buffer, 0, buffer.Length); }
                    catch (TimeoutException) { break; }
                    var status = m_protocolManager.ConvertBack(new MemoryStream(buffer, 0, count), out response);
                    if (status == ProtocolManagerStatus.Complete) return response as TResponce;
                    if (status == ProtocolManagerStatus.Error) break;
                }
                m_protocolManager.ConvertBack(Stream.Null, out response);
                return response as TResponce;
            }
        }

        public override Task<TResponce> RequestInvokerAsync<TRequest, TResponce>(TRequest request)
        {
            return Task.Run(() => RequestInvoker<TRequest, TResponce>(request));
        }

        public override void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback)
        {
            RequestInvokerAsync<TRequest, TResponce>(request).ContinueWith(t => callback(t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        /// <summary>
        /// Asks every address for its header, firmware and serial number. An address whose first
        /// answer fails is skipped; each board that answers is handed to the device factory, and a
        /// run that finds none reports DeviceNotFound.
        /// </summary>
        public override void Discovery()
        {
            Task.Run(() =>
            {
                var addresses = m_protocolManager.GetDiscoveryRequests();
                int done = 0, found = 0;
                foreach (var address in addresses)
                {
                    var responses = new List<ConnectionResponse>();
                    foreach (var request in address.Value)
                    {
                        var response = RequestInvoker<ConnectionRequest, ConnectionResponse>(request);
                        if ((int)response.Parameters[ZalsaraAvailableParameters.Result] != ZalsaraProtocolManager.ZALSARA_OK) break;
                        responses.Add(response);
                    }
                    if (responses.Count == address.Value.Count())
                    {
                        found++;
                        FactorizeDevice(m_protocolManager.GetDiscoveryResponce(responses));
                    }
                    OnDiscoveryProgressChanged(new ValueEventArgs<double>(100.0 * ++done / addresses.Count));
                }
                OnDiscoveryProgressChanged(new ValueEventArgs<double>(0));
                if (found == 0)
                    OnDiscoveryCompleted(new DiscoveryCompleteEventArgs((IDevice)null, -1, DiscoveryError.DeviceNotFound));
            });
        }

        private void FactorizeDevice(ConnectionResponse discovery)
        {
            var id = (int)discovery.Parameters[ProtocolManagerGenericParameter.BoardID];
            var request = new DeviceFactoryRequest { Command = DeviceFactoryAvailableCommand.FactorizeDevice };
            request.Parameters.Add(DeviceFactoryAvailableParameters.Connection, this);
            request.Parameters.Add(DeviceFactoryAvailableParameters.Type, discovery.Parameters[ProtocolManagerGenericParameter.Type]);
            request.Parameters.Add(DeviceFactoryAvailableParameters.Name, discovery.Parameters[ProtocolManagerGenericParameter.Name]);
            request.Parameters.Add(DeviceFactoryAvailableParameters.ID, id);
            request.Parameters.Add(DeviceFactoryAvailableParameters.SerialNumber, discovery.Parameters[ProtocolManagerGenericParameter.SerialNumber]);
            request.Parameters.Add(DeviceFactoryAvailableParameters.ErrorCallback, new Action<int>(x =>
                OnDiscoveryCompleted(new DiscoveryCompleteEventArgs((IDevice)null, x, DiscoveryError.FactoryError))));
            request.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback, new Action<IDevice>(device =>
            {
                // The device model takes its versions and serial number from this reply.
                device.ConnectionBus = m_bus;
                m_bus.Publish(discovery);
                OnDiscoveryCompleted(new DiscoveryCompleteEventArgs(device, id, DiscoveryError.None));
            }));
            m_events.Publish(request);
        }

        private static int TimeoutOf(ConnectionRequestTimeout timeout)
        {
            switch (timeout)
            {
                case ConnectionRequestTimeout.Short: return 50;
                case ConnectionRequestTimeout.Normal: return 300;
                case ConnectionRequestTimeout.Long: return 1000;
                default: return 3000;
            }
        }
    }
}
