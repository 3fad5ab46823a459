using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    /// <summary>
    /// MQ Request Response Class
    /// </summary>
    public class ConnectionRequestResponce : IGenericEvents
	{
        /// <summary>
        /// Constructor of MQRequestResponce
        /// </summary>
        public ConnectionRequestResponce()
        {
            // Shared base of connection requests and responses. Parameters starts out as an empty
            // dictionary.
            Parameters = new Dictionary<string, object>();
        }

        /// <summary>
        /// This is virtual so that subclasses can return a fixed name.
        /// </summary>
        private string _name;
        /// <summary>
        /// Name of the request
        /// </summary>
        public virtual String Name
        {
            get { return _name; }
            set { _name = value; }
        }
        private string _command;

        /// <summary>
        /// Command of the request
        /// </summary>
        public string Command
        {
            get { return _command; }
            set { _command = value; }
        }
        /// <summary>
        /// TagID lets a response be paired with the request that caused it. It defaults to
        /// Guid.Empty until it is set.
        /// </summary>
        private Guid _tagID;

        /// <summary>
        /// TagID of the request
        /// </summary>
        public Guid TagID
        {
            get { return _tagID; }
            set { _tagID = value; }
        }
        private object[] _parameter;

        /// <summary>
        /// Parameter of the request
        /// </summary>
        public object[] Parameter
        {
            get { return _parameter; }
            set { _parameter = value; }
        }
        private Dictionary<string, object> _parameters;

        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
        /// <summary>
        /// Timeout settings travel with each message. The type is a reference to a separate timeout
        /// object.
        /// </summary>
        private ConnectionRequestTimeout _timeOut;

        /// <summary>
        /// Request's TimeOut
        /// </summary>
        public ConnectionRequestTimeout TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }
    }

    /// <summary>
    /// MQ Request Class
    /// </summary>
    public class ConnectionRequest : ConnectionRequestResponce
    {
        /// <summary>
        /// Name of the request
        /// </summary>
        public override String Name
        {
            // There is no setter override, so assigning Name still writes the base field, but
            // reading it always returns this constant.
            get { return "Connection Request"; }
        }
    }

    /// <summary>
    /// MQ Responce Class
    /// </summary>
    public class ConnectionResponse : ConnectionRequestResponce
    {
        /// <summary>
        /// Name of the responce
        /// </summary>
        public override String Name
        {
            // Fixed name for responses. A value set through the base setter is ignored when Name
            // is read.
            get { return "Connection Responce"; }
        }
    }
}
