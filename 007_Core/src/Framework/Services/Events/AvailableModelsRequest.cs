/*
 * An event that asks for available models by carrying a named command, its sender and a dictionary
 * of named arguments; Parameters starts as an empty dictionary, not null, so callers can add
 * entries at once.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public class AvailableModelsRequest : IGenericEvents
    {
        public const string REQUEST_COMMAND_GET_DEVICES_ISTANCES = "COMMAND_GET_DEVICES_ISTANCES";

        public AvailableModelsRequest()
        {
            this.Parameters = new Dictionary<string, Object>();
        }

        #region IGenericEvents Members

        public object Sender { get; set; }

        public string Name { get; set; }

        public string Command { get; set; }

        public Dictionary<string, object> Parameters { get; set; }

        #endregion
    }
}
