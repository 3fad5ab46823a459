/*
 * Contract for a connection that handles ConnectionRequest messages delivered through a
 * Caliburn.Micro event aggregator. It offers discovery with a completion event, plus connect and
 * disconnect. Typed requests can be sent with a callback, as an awaitable Task or synchronously,
 * each constrained to ConnectionRequest and ConnectionResponse subtypes. ISupportProgressChange
 * lets an implementation also report discovery progress as a double.
 */
using System;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework.Services.Events;

namespace Core.Framework.Services.Connection
{
	public interface IRemotableConnection : IHandle<ConnectionRequest>
	{
        Boolean IsConnected { get;}
        String Name { get;}

        event EventHandler<DiscoveryCompleteEventArgs> DiscoveryCompleted;

        void Discovery();
        void Connect();
        void Disconnect();

        void RequestInvokerAsync<TRequest, TResponce>(TRequest request, Action<TResponce> callback)
            where TRequest : ConnectionRequest
            where TResponce : ConnectionResponse;

        Task<TResponce> RequestInvokerAsync<TRequest,TResponce>(TRequest request)
            where TRequest : ConnectionRequest
            where TResponce : ConnectionResponse;

        TResponce RequestInvoker<TRequest, TResponce>(TRequest request)
           where TRequest : ConnectionRequest
           where TResponce : ConnectionResponse;
	}

    public interface ISupportProgressChange
    {
        event EventHandler<ValueEventArgs<double>> DiscoveryProgressChanged;
    }
}
