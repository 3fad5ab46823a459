/*
 * String constants naming device-factory commands and the keys under which values are stored in a
 * request's Parameters dictionary; senders and handlers match on these exact strings.
 */
using Core.Framework.Services.Connection;

namespace Core.Framework.Services.Events
{
    public static class DeviceFactoryAvailableCommand
    {
        public static readonly string FactorizeDevice = "FactorizeDeviceCommand";
        public static readonly string FactorizeViewModel = "FactorizeViewModelCommand";
    }

    public static class DeviceFactoryAvailableParameters
    {
        public static readonly string Connection = "ConnectionParameter";
        public static readonly string Type = "TypeParameter";
        public static readonly string Name = "NameParameter";
        public static readonly string ID = "IDParameter";
        public static readonly string FactorizedCallback = "CallbackParameter";
        public static readonly string ErrorCallback = "ErrorCallbackPArameter";
        public static readonly string Device = "DeviceParameter";
        public static readonly string ViewModel = "ViewModelParameter";

        /// <summary>
        /// Reuses the protocol manager's key, so a serial number stored under it is found by code
        /// using either name.
        /// </summary>
        public static readonly string SerialNumber = ProtocolManagerGenericParameter.SerialNumber;

    }
}
