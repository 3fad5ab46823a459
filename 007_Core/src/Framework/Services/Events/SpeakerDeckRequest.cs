/*
 * Defines a request event with string constants for the Command values that add or remove devices.
 * Further constants name the Parameters keys for the devices and for the result and error
 * callbacks. Parameters starts empty in the constructor, though its public setter can replace it.
 */
using System.Collections.Generic;

namespace Core.Framework.Services.Events
{
    public static class SpeakerDeckAvailableCommand
    {
        public static readonly string AddDevices = "AddDeviceCommand";
        public static readonly string RemoveDevices = "RemoveDeviceCommand";
    }

    public static class SpeakerDeckAvailableParameters
    {
        public static readonly string Devices = "DeckDeviceParameter";
        public static readonly string Callback = "ResultCallbackParameter";
        public static readonly string ErrorCallback = "ErrorCallbackParameter";
    }

    public class SpeakerDeckRequest : IGenericEvents
    {
        public string Name { get; set; }
        public string Command { get; set; }
        public Dictionary<string,object> Parameters { get; set; }

        public SpeakerDeckRequest()
        {
            Parameters = new Dictionary<string, object>();
        }
    }
}
