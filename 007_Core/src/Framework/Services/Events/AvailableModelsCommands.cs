/*
 * Command names for requests that ask for available device and group types or for instances of
 * them; senders and handlers must use these exact strings.
 */
using System;

namespace Core.Framework.Services.Events
{
    public static class AvailableModelsCommands
    {
        public static readonly String GetAvailableDevices = "GetDeviceCommand";
        public static readonly String GetAvailableGroup = "GetGroupCommand";
        public static readonly String GetDeviceVmIstance = "GetDeviceVmIstanceCommand";
        public static readonly String GetGroupIstance = "GetGroupIstanceCommand";
    }
}
