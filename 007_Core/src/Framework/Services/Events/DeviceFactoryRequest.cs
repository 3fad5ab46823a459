using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    /// <summary>
    /// MQ Request Class
    /// </summary>
    public class DeviceFactoryRequest : IGenericEvents
    {
        /// <summary>
        /// Constructor of MQRequest
        /// </summary>
        public DeviceFactoryRequest()
        {
            // Parameters starts out as an empty dictionary, so callers can add keys at once. The
            // setter can still replace it with null.
            this.Parameters = new Dictionary<string, object>();
        }

        private string _name;
        /// <summary>
        /// Name of the request
        /// </summary>
        public String Name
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
        /// This positional array and the keyed dictionary are separate. Filling one does not fill
        /// the other.
        /// </summary>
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
    }
}
