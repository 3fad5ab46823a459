using System;
using System.Windows;
using System.Collections.Generic;
using Caliburn.Micro;
using Core.Framework.Services.UI;
using Core.Framework.Services.Connection;

namespace Core.Framework.Services.Device
{
	/// <summary>
	/// A device reached through a connection. ID is unique only within that remotable connection.
	/// </summary>
	public interface IDevice
	{
        /// <summary>
        /// Device Name
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Device Unique identifier in remotable connection
        /// </summary>
        Int32 ID { get; set; }

        /// <summary>
        /// Device Status
        /// </summary>
		DeviceStatus Status { get; set; }

        /// <summary>
        /// Connection type
        /// </summary>
        String ConnectionType { get; set; }

        /// <summary>
        /// Device Family
        /// </summary>
        String Family { get; set; }

        /// <summary>
        /// Device Entities UI
        /// </summary>
        List<UIEntityInfo> UIEntities { get; set; }

        /// <summary>
        /// Device Type
        /// </summary>
        Int32 Type { get; set; }

        /// <summary>
        /// Device Model
        /// </summary>
        String Model { get; set; }

        /// <summary>
        /// Settable flag; nothing in this interface ties it to Initialize.
        /// </summary>
        Boolean IsInitialized { get; set; }

        /// <summary>
        /// Device Serial Number.
        /// </summary>
        String SerialNumber { get; set; }
        
        /// <summary>
        /// Device Firmware Version
        /// </summary>
        Version FirmVersion { get; }

        /// <summary>
        /// Sits beside the Status setter; StatusChanged reports status changes.
        /// </summary>
        void ChangeStatus(DeviceStatus status);

        event EventHandler<StatusChangedEventArgs> StatusChanged;
        /// <summary>
        /// Carries the initialization parameters in its arguments.
        /// </summary>
        event EventHandler<InitializationArgs<IInitializationParameters>> InitializationCompleted;
        /// <summary>
        /// Old and new names arrive in the routed property-changed arguments.
        /// </summary>
        event EventHandler<RoutedPropertyChangedEventArgs<String>> NameChanged;

		/// <summary>
		/// Reports progress as a double; this interface fixes no range.
		/// </summary>
		event EventHandler<RoutedPropertyChangedEventArgs<Double>> InitializationProgress;

        /// <summary>
        /// Provide Device initialization.
        /// </summary>
        void Initialize( );

		/// <summary>
		/// Connection bus
		/// </summary>
		IEventAggregator ConnectionBus { get; set; }

		/// <summary>
		/// Device Connection
		/// </summary>
		IRemotableConnection Connection { get; set; }

	}

    /// <summary>
    /// Tree node of device families; IsExpanded and IsSelected hold tree-view state.
    /// </summary>
    public interface IDeviceFamily
    {
        String Name { get; set; }
        BindableCollection<IDeviceFamily> FamilyItems { get; set; }
        Boolean IsExpanded { get; set; }
        Boolean IsSelected { get; set; }
    }

    public interface IInitializationParameters
    {
        /// <summary>
        /// Named values, keyed by string, passed with initialization.
        /// </summary>
        Dictionary<String, Object> Parameters { get; }
    }

    /// <summary>
    /// Demo is its own link state beside Online and Offline.
    /// </summary>
    public enum DeviceLinkState { None, Online, Offline, Demo, Error, Linked, Opened }
    /// <summary>
    /// Kept apart from the link state, so a device can be, for example, Online and Reconnecting at
    /// once.
    /// </summary>
    public enum DeviceState { None, Synchronize, Reconnecting, Ready, Busy }
}
