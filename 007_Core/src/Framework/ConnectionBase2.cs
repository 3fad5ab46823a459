/*
 * Fully abstract counterpart of ConnectionBase: each subclass must supply the name, connection
 * state, connect, disconnect, discovery and message handling, plus all three generic request
 * invokers, including the task-based one. The base keeps only two discovery events, one for
 * completion and one for a double-valued progress report. Subclasses raise them while discovery
 * runs through the virtual helpers.
 */
using System;
using Caliburn.Micro;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using System.Threading.Tasks;

namespace Core.Framework
{
    public abstract class ConnectionBase2 :  IRemotableConnection, IHandle<ConnectionRequest>, ISupportProgressChange
    {
        public abstract string Name { get; }

        /// <summary>
        /// Read-only here, so a subclass decides how connection state is tracked and callers cannot
        /// set it.
        /// </summary>
        public abstract bool IsConnected { get;  }

        #region Events
        public event EventHandler<DiscoveryCompleteEventArgs> DiscoveryCompleted;
        #endregion
        public abstract void Connect();

        public abstract void Disconnect();

        public abstract void Discovery();

        public abstract void Handle(ConnectionRequest message);
        public abstract void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse;
        public abstract TResponce RequestInvoker<TRequest, TResponce>(TRequest request) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse;
        public abstract Task<TResponce> RequestInvokerAsync<TRequest, TResponce>(TRequest request) where TRequest : Core.Framework.Services.Events.ConnectionRequest where TResponce : Core.Framework.Services.Events.ConnectionResponse;
        #region Events
        public event EventHandler<ValueEventArgs<double>> DiscoveryProgressChanged;
        #endregion
        protected virtual void OnDiscoveryCompleted(DiscoveryCompleteEventArgs e)
        {
            var temp = DiscoveryCompleted;
            if (temp != null)
            {
                temp(this, e);
            }
        }
        /// <summary>
        /// Uses the same local-copy pattern as OnDiscoveryCompleted; overriding either helper
        /// without calling the base stops that event from reaching subscribers.
        /// </summary>
        protected virtual void OnDiscoveryProgressChanged(ValueEventArgs<double> e)
        {
            var temp = DiscoveryProgressChanged;
            if (temp != null)
            {
                temp(this, e);
            }
        }
    }
}
