/*
 * Base for device connections: subclasses supply connect, disconnect, discovery and the two
 * abstract generic request invokers. The base provides a fixed name, a settable connected flag, a
 * device list and the discovery-completed event, which subclasses raise through
 * OnDiscoveryCompleted. The untyped invokers always throw, and the task-based generic invoker
 * throws unless a subclass overrides it.
 */
using Caliburn.Micro;
using Core.Framework.Services;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Framework
{
    public abstract class ConnectionBase : IRemotableConnection, IHandle<ConnectionRequest>
    {
        /// <summary>
        /// Not created here, so it stays null until a subclass or caller assigns a list.
        /// </summary>
        public List<IDevice> Devices { get; set; }
        protected IEventAggregator Events { get; set; }
        public event EventHandler<DiscoveryCompleteEventArgs> DiscoveryCompleted;
        /// <summary>
        /// Does nothing by default; a subclass overrides it to act on a ConnectionRequest that the
        /// event aggregator delivers.
        /// </summary>
        public virtual void Handle(ConnectionRequest message) { }
        public virtual string Name {
            get { return "Connections"; }
        }

        public virtual bool IsConnected { get; set; }
        protected IDataProvider dataProvider { get; set; }
        public abstract void Connect();
        public abstract void Disconnect();
        public abstract void Discovery();
        public abstract void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse;
        public abstract TResponce RequestInvoker<TRequest, TResponce>(TRequest request) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse;
        protected void OnDiscoveryCompleted(DiscoveryCompleteEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            var temp = DiscoveryCompleted;
            if (temp != null)
            {
                temp(this, e);
            }
        }


        /// <summary>
        /// These untyped and task-based invokers throw here; the task-based one is virtual so that a
        /// connection can supply it.
        /// </summary>
        public void RequestInvokerAsync(object request, Action<object> callback)
        {
            throw new NotImplementedException();
        }

        public object RequestInvoker(object request)
        {
            throw new NotImplementedException();
        }


        public virtual Task<TResponce> RequestInvokerAsync<TRequest, TResponce>(TRequest request) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse
        {
            throw new NotImplementedException();
        }
    }
}
