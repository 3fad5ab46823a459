/*
 * Contracts for translating between connection requests and responses and byte streams. Convert
 * turns a request into a stream. ConvertBack reads stream data, returns a ProtocolManagerStatus
 * and hands back any response through its out parameter. CanConvert and CanConvertBack test inputs
 * before conversion. Discovery supplies requests grouped by key, and GetDiscoveryResponce reduces
 * the collected responses to one.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Core.Framework.Services.Events;

namespace Core.Framework.Services.Connection
{
    public interface IProtocolManager
    {
        Stream Convert( ConnectionRequest message );
        ProtocolManagerStatus ConvertBack( Stream message, out ConnectionResponse protocol );

        bool CanConvert( ConnectionRequest request );
        bool CanConvertBack( Stream responce );
        
        //ricerca del device
        Dictionary<object, IEnumerable<ConnectionRequest>> GetDiscoveryRequests();

        ConnectionResponse GetDiscoveryResponce(IEnumerable<ConnectionResponse> responces);
    }

    public enum ProtocolManagerStatus
    {
        WaitingData,
        WaitingAggregateCommand,
        Error,
        Complete
    }

    public interface IProtocolManager<TRequest, TResponce> : IProtocolManager
        where TRequest : ConnectionRequest
        where TResponce : ConnectionResponse
    {
        Stream Convert( TRequest message );
        ProtocolManagerStatus ConvertBack( Stream message, out TResponce protocol );
            
        bool CanConvert( TRequest request );

        /// <summary>
        /// The new keyword hides the non-generic GetDiscoveryResponce, so callers using the generic
        /// type get a TResponce back.
        /// </summary>
        new TResponce GetDiscoveryResponce( IEnumerable<TResponce> responces );
    }

}
