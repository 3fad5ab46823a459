/*
 * Event data carrying a DeviceStatus that is fixed at construction, since the setter is private.
 */
using System;
namespace Core.Framework.Services.Device
{
    public class StatusChangedEventArgs : EventArgs
    {
        private DeviceStatus _status;
        /// <summary>
        /// State of device
        /// </summary>
        public DeviceStatus Status
        {
            get { return _status; }
            private set { _status = value; }
        }

        /// <summary>
        /// Constructor of StatusChangedEventArgs
        /// </summary>
        /// <param name="status">New State</param>
        public StatusChangedEventArgs(DeviceStatus status)
        {
            Status = status;
        }

        public StatusChangedEventArgs()
        {
            // The parameterless form supplies a new status marked Offline, leaving IsBusy false
            // and SubState at its default.
            Status = new DeviceStatus();
            Status.State = DeviceLinkState.Offline;
        }
    }
}
