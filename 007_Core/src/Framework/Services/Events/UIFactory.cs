/*
 * Defines the request for building a UI: the command name, keys for the UIEntityInfo to build and
 * for success and error callbacks, and a message class with name, command and a string-keyed
 * parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public static class UIFactoryAvailableCommand
    {
        public static readonly string FactorizeUI = "FactorizeUICommand";
    }

    public static class UIFactoryAvailableParameters
    {
        public static readonly string UIEntityInfo = "UIEntityInfoParameter";
        /// <summary>
        /// Its text differs from the CallbackParameter key of the device and preset factories, so a
        /// callback stored under those keys is not found under this one.
        /// </summary>
        public static readonly string FactorizedCallback = "FactorizedCallbackParameter";
        public static readonly string ErrorCallback = "ErrorCallbackParameter";
    }

    /// <summary>
    /// MQ Request Class
    /// </summary>
    public class UIFactoryRequest : IGenericEvents
    {
        /// <summary>
        /// Constructor of MQRequest
        /// </summary>
        public UIFactoryRequest()
        {
            // Created empty here so callers can add entries at once; replacing it through the
            // setter is still allowed.
            Parameters = new Dictionary<string, object>();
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

        private Dictionary<string, object> _parameters;
        /// <summary>
        /// Transport Parameters of the request
        /// </summary>
        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
