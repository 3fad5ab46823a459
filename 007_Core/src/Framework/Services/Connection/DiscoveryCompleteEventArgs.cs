/*
 * Carries the result of a device discovery to event handlers: the device id, the error value, and
 * a device, a view model or both, depending on the constructor used. Every property is set only at
 * construction.
 */
using System;
using Core.Framework.Services.Device;
using Core.Framework.Services.Connection;

namespace Core.Framework.Services.Connection
{
	public class DiscoveryCompleteEventArgs : EventArgs
	{
        public GenericDeviceViewModel DeviceViewModel { get; private set; }

        public IDevice Device { get; private set; }

        public int Id { get; private set; }

        public DiscoveryError Error { get; private set; }

        /// <summary>
        /// DeviceViewModel is left null here.
        /// </summary>
        public DiscoveryCompleteEventArgs(IDevice dev, int devid, DiscoveryError error)
        {
            this.Device = dev;
            Id = devid;
            Error = error;
        }

        public DiscoveryCompleteEventArgs(IDevice dev, int devid, DiscoveryError error, GenericDeviceViewModel viewModel)
        {
            this.Device = dev;
            Id = devid;
            Error = error;
            DeviceViewModel = viewModel;
        }

        /// <summary>
        /// Device is left null here, so handlers must check which of Device and DeviceViewModel is
        /// set.
        /// </summary>
        public DiscoveryCompleteEventArgs(GenericDeviceViewModel viewModel, int devid, DiscoveryError error)
        {
            Id = devid;
            Error = error;
            DeviceViewModel = viewModel;
        }
	}
}
