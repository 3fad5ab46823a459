/*
 * Defines the request for asking a network browser for online devices: a command name, a parameter
 * key for the callback, and a message class carrying sender, name, command and a string-keyed
 * parameter dictionary.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public static class NetworkBrowserCommands
    {
        /// <summary>
        /// Value placed in Command to ask for the list of online devices.
        /// </summary>
        public static readonly string GetOnlineDevices = "GetOnlineDeviceCommand";
    }

    public static class NetworkBrowserParameters
    {
        public static readonly string Callback = "CallbackParameter";
    }

    public class NetworkBrowserRequest : IGenericEvents
    {
        public NetworkBrowserRequest()
        {
            // Starts with an empty dictionary so callers can add entries right after construction;
            // the setter may still replace it.
            Parameters = new Dictionary<string, object>();
        }

        private object _sender;

        /// <summary>
        ///  The sender of the message
        /// </summary>
        public object Sender
        {
            get { return _sender; }
            set { _sender = value; }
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
