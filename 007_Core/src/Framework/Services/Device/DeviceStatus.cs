/*
 * Holds a device's busy flag, link state and sub-state as bindable properties; each setter stores
 * the value and raises Caliburn.Micro's PropertyChanged, even when the new value equals the old
 * one.
 */
using System;
using Caliburn.Micro;
using System.Linq.Expressions;
namespace Core.Framework.Services.Device
{
    public class DeviceStatus : PropertyChangedBase
    {
        /// <summary>
        /// Defaults to false, so a new status reads as not busy.
        /// </summary>
        private bool m_IsBusy;
        /// <summary>
        /// Indicates whether the device is streaming or not
        /// </summary>
        public Boolean IsBusy
        {
            get
            {
                return m_IsBusy;
            }
            set
            {
                m_IsBusy = value;
                // The lambda yields the property name checked at compile time, so a rename keeps
                // the notification in step.
                NotifyOfPropertyChange(() => IsBusy);

            }
        }
        private DeviceLinkState m_State;
        /// <summary>
        /// Function inherited Status
        /// </summary>
        public DeviceLinkState State
        {
            get
            {
                return m_State;
            }
            set
            {
                m_State = value;
                NotifyOfPropertyChange(() => State);
            }
        }

        private DeviceState m_SubState;
        /// <summary>
        /// Function inherited SubStatus
        /// </summary>
        public DeviceState SubState
        {
            get
            {
                return m_SubState;
            }
            set
            {
                m_SubState = value;
                NotifyOfPropertyChange(() => SubState);
            }
        }

    }
}
