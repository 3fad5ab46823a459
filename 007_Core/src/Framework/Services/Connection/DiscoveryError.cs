/*
 * Codes that classify the outcome of device discovery; None is the first member, so it is the zero
 * default.
 */
using Core.Framework.Services.Events;

namespace Core.Framework.Services.Connection
{
    public enum DiscoveryError
    { 
        None,
        DeviceNotFound,
        DeviceDisconnected,
        DeviceDifferentSerialNumberInTheSameId,
        DeviceIdConflict,
        DeviceIdChanged,
        AlreadyExist,
        FactoryError
    }
}
