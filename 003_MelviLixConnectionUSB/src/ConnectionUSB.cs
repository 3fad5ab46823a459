/*
 * Runs the USB link as a connection. Each public operation puts a command string and its
 * parameters into a ProtocolUSB and hands it to ProtocolManagerUSB, which queues it in USBManager.
 * Results come back later, on USBManager's threads, through the static USBManager.Callback into
 * ReadManager. Open, Close and Discovery results change IsConnected and the Devices list. Every
 * other result is republished on the event aggregator as a ConnectionResponse that carries the
 * request's tag. A device enters Devices only after the factory reports success, and Handle
 * forwards requests only for devices in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Core.Framework.Services.Connection;
using Caliburn.Micro;
using Core.Framework.Services.Device;
using Core.Framework.Services;
using Core.Framework.Services.Events;

namespace MelviLix.Connection.USB
{
    /// <summary>
    /// MEF exports the class as an IRemotableConnection, and the importing constructor receives the
    /// event aggregator and the data provider.
    /// </summary>
    [Export(typeof(IRemotableConnection))]
    class ConnectionUSB : Core.Framework.ConnectionBase
    {

        /// <summary>
        /// Resolved from the IoC container in the constructor, and every outgoing command is
        /// written through it.
        /// </summary>
        private ProtocolManagerUSB m_protocolManager;

        public override string Name
        {
            get { return "Connection USB"; }
        }

        [ImportingConstructor]
        public ConnectionUSB(IEventAggregator events, IDataProvider DataProvider)
        {
            dataProvider = DataProvider;
            Events = events;
            // Subscribing lets the aggregator deliver ConnectionRequest messages to Handle.
            Events.Subscribe(this);

            m_protocolManager = IoC.Get<ProtocolManagerUSB>();
            this.Devices = new List<IDevice>();
            // Callback is a static multicast delegate, so each instance added here receives every
            // USBManager result, including results of commands sent by other instances.
            USBManager.Callback += ReadManager;
        }

        /// <summary>
        /// Returns as soon as the Open request is queued; IsConnected changes only when the Open
        /// result reaches Open_CommandResult.
        /// </summary>
        public override void Connect()
        {
            ProtocolUSB Message = new ProtocolUSB();
            Message.Command = "Open";
            m_protocolManager.Write(Message);
        }

        public override void Disconnect()
        {
            ProtocolUSB Message = new ProtocolUSB();
            Message.Command = "Close";
            m_protocolManager.Write(Message);
        }

        public override void Discovery()
        {
            // Devices is emptied first so that only boards found by this run can receive requests
            // through Handle.
            Devices.Clear();
            // When not yet connected, an Open request is queued ahead of the Discovery request.
            if (!IsConnected) Connect();
            ProtocolUSB Message = new ProtocolUSB();
            Message.Command = "Discovery";
            m_protocolManager.Write(Message);
        }

        /// <summary>
        /// The direct cast throws if the message is not a ConnectionRequestResponce. Command,
        /// Parameter and TagID are copied so the later ConnectionResponse carries the same TagID.
        /// </summary>
        public override void Handle(ConnectionRequest message)
        {
            base.Handle(message);
            ProtocolUSB Message = new ProtocolUSB();
            Message.Command = ((ConnectionRequestResponce)message).Command;
            Message.Params = ((ConnectionRequestResponce)message).Parameter;
            Message.ID = ((ConnectionRequestResponce)message).TagID;
            IDevice device = Message.Params[0] as IDevice;
            // A request goes to the USB queue only when Parameter[0] is a device in Devices; any
            // other request is dropped and gets no response.
            if (device != null)
            {
                if (Devices.Contains(device))
                {
                    m_protocolManager.Write(Message);
                }
            }
        }

        private void ReadManager(IProtocol protocol)
        {
            // Results that are not a ProtocolUSB are ignored.
            ProtocolUSB item = protocol as ProtocolUSB;
            if (item != null)
            {
                ResultCommandDispatcher(item);
            }

        }

        /// <summary>
        /// Only Open, Discovery and Close change this connection's state. Every other command is passed on
        /// unchanged as a ConnectionResponse.
        /// </summary>
        private void ResultCommandDispatcher(ProtocolUSB protocol)
        {
            switch (protocol.Command)
            {
                case "Open":
                    Open_CommandResult(protocol);
                    break;
                case "Discovery":
                    Discovery_CommandResult(protocol);
                    break;
                case "Close":
                    // Cleared whatever native close result Params[0] holds.
                    IsConnected = false;
                    break;
                default:
                    Default_CommandResult(protocol);
                    break;
            }
        }

        private void Open_CommandResult(ProtocolUSB protocol)
        {
            // Params[0] is the value USBManager mapped from the native open call. 0 sets
            // IsConnected; any other value leaves IsConnected as it was.
            int ret = (int)protocol.Params[0];
            if (ret == 0)
            {
                IsConnected = true;
            }
        }

        private void Discovery_CommandResult(ProtocolUSB protocol)
        {
            // The four Params are read in the order Discovery_Command packs them: summed return
            // code, board count, identifier list and name list.
            int result = (int)protocol.Params[0];
            byte deviceNum = (byte)protocol.Params[1];
            List<byte[]> GuidList = (List<byte[]>)protocol.Params[2];
            List<string> NameList = (List<string>)protocol.Params[3];
            // The result is a sum of native return codes. A sum of 0 or 2 runs the loop; only
            // exactly 1 skips it. For example, result 0 with deviceNum 2 publishes two factory
            // requests.
            if (result != 1)
            {

                // Created on the first iteration and reused for every later request, so all
                // devices built by this discovery share one success handler.
                Action<object> actionFactorized = null;

                for (int i = 0; i < deviceNum; i++)
                {
                    var g = GuidList[i];
                    // The first byte of each board's identifier is passed to the factory as the
                    // device type.
                    int type = g[0];
                    var request = new DeviceFactoryRequest();
                    request.Command = DeviceFactoryAvailableCommand.FactorizeDevice;
                    request.Parameters.Add(DeviceFactoryAvailableParameters.Connection, this);
                    request.Parameters.Add(DeviceFactoryAvailableParameters.Type, type);
                    request.Parameters.Add(DeviceFactoryAvailableParameters.Name, NameList[i]);
                    // The board's index in the discovery list becomes the device ID.
                    request.Parameters.Add(DeviceFactoryAvailableParameters.ID, i);
                    request.Parameters.Add(DeviceFactoryAvailableParameters.SerialNumber, string.Empty);
                    request.Parameters.Add(DeviceFactoryAvailableParameters.ErrorCallback, new Action<int>((x) =>
                    {
                        // Each factory failure raises its own DiscoveryCompleted, with
                        // FactoryError and the code the factory supplies.
                        OnDiscoveryCompleted(new DiscoveryCompleteEventArgs(null, x, DiscoveryError.FactoryError, null));
                    }));
                    request.Parameters.Add(DeviceFactoryAvailableParameters.FactorizedCallback,
                        actionFactorized ?? (actionFactorized = new Action<object>((x) =>
                    {
                        // A device is added only when the factory calls back, so Handle rejects
                        // requests for it until this point.
                        Devices.Add(x as IDevice);
                        // No command is sent to the board here. A Get_Firmware_Version response is
                        // built locally from discovery data and published with the new device
                        // first.
                        Default_CommandResult(new ProtocolUSB { Command = "Get_Firmware_Version", Params = new object[] { x, 0, 0, GuidList[i] } });
                        OnDiscoveryCompleted(new DiscoveryCompleteEventArgs(x as IDevice, (x as IDevice).ID, DiscoveryError.None, null));
                    })));
                    Events.Publish(request);

                }


            }
            // Raises DeviceNotFound when result is exactly 1, or when the board count is 0 even
            // though the loop ran with no iterations.
            if (result == 1 || deviceNum == 0)
                OnDiscoveryCompleted(new DiscoveryCompleteEventArgs((IDevice)null, -1, DiscoveryError.DeviceNotFound));

        }

        public override void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback)
        {
            throw new NotImplementedException();
        }

        public override TResponce RequestInvoker<TRequest, TResponce>(TRequest request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns a USB result into a ConnectionResponse, keeping ID as TagID so that subscribers
        /// can match it to the request that produced it.
        /// </summary>
        private void Default_CommandResult(ProtocolUSB protocol)
        {
            ConnectionResponse responce = new ConnectionResponse
            {
                Command = protocol.Command,
                Parameter = protocol.Params,
                TagID = protocol.ID
            };
            Events.Publish(responce);
        }
    }
}
