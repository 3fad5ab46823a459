/*
 * String keys for entries in a request's parameter dictionary: the device type, a callback, an
 * error callback and a group entry.
 */
using System;

namespace Core.Framework.Services.Events
{
    public static class AvailableModelsParameters
    {
        public static readonly String DeviceType = "DeviceTypeParameter";
        public static readonly String GetAvailableGroup = "GetGroupCommand";
        public static readonly String Callback = "CallbackParameter";
        public static readonly String ErrorCallback = "ErrorCallback";
    }
}
