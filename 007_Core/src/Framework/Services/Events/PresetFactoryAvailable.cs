/*
 * Defines the request for obtaining a preset manager: the command name, parameter keys for type
 * and for success and error callbacks, and a message class with name, command and a string-keyed
 * parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public static class PresetFactoryAvailableCommand
    {
        public static readonly string GetPresetManagerCommand = "GetPresetManagerCommand";
    }

    public static class PresetFactoryAvailableParameters
    {
        public static readonly string Type = "TypeParameter";
        public static readonly string FactorizedCallback = "CallbackParameter";
        /// <summary>
        /// Same text as DeviceFactoryAvailableParameters.ErrorCallback, and Type and
        /// FactorizedCallback likewise match the device-factory keys, so values stored through
        /// either class land on the same dictionary entries.
        /// </summary>
        public static readonly string ErrorCallback = "ErrorCallbackPArameter";
    }

    /// <summary>
    /// MQ Request Class
    /// </summary>
    public class PresetFactoryRequest : IGenericEvents
    {
        /// <summary>
        /// Constructor of MQRequest
        /// </summary>
        public PresetFactoryRequest()
        {
            // Empty dictionary from the start, so parameters can be added without a null check.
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

        private Dictionary<string, object> _parameters;

        public Dictionary<string, object> Parameters
        {
            get { return _parameters; }
            set { _parameters = value; }
        }
    }
}
