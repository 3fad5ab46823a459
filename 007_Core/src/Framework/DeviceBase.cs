/*
 * Base device model for data binding: each property with a backing field raises Caliburn's
 * property-change notification when set. The device-specific work is left to subclasses through
 * the abstract ChangeStatus and Initialize. Subclasses report status, initialization results, name
 * changes and progress through protected helpers that raise the matching events. Assigning
 * ConnectionBus subscribes the device to that aggregator, and Connection holds whatever
 * IRemotableConnection a caller assigns.
 */
using System;
using System.Collections.Generic;
using Core.Framework.Services.Device;
using Caliburn.Micro;
using System.Windows;
using Core.Framework.Services;
using Core.Framework.Services.Events;
using Core.Framework.Services.Connection;
namespace Core.Framework
{
    public abstract class DeviceBase : PropertyChangedBase, IDevice
    {
        #region Fields
        private string m_Name;
        private int m_ID;
        private DeviceStatus m_Status;
        private string m_SerialNumber;
        private Version m_FirmwareVersion;    
        private bool m_IsInitialized;
        private IEventAggregator m_ConnectionBus;
        protected ILog m_Log;
        #endregion

        /// <summary>
        /// ChangeStatus and Initialize carry the device-specific work; nothing in this class calls
        /// them.
        /// </summary>
        public abstract void ChangeStatus(DeviceStatus status);
        public abstract void Initialize();

        #region Public Properties

        public virtual string Name
        {
            get { return m_Name; }
            set
            {
                m_Name = value;
                NotifyOfPropertyChange(()=>Name);
            }
        }
        public virtual int ID
        {
            get { return m_ID; }
            set
            {
                m_ID = value;
                NotifyOfPropertyChange(()=>ID);
            }
        }
        /// <summary>
        /// Setting Status only notifies bindings; it does not raise StatusChanged, which subclasses
        /// raise through OnStatusChanged.
        /// </summary>
        public DeviceStatus Status
        {
            get { return m_Status; }
            set
            {
                m_Status = value;
                NotifyOfPropertyChange(()=>Status);
            }
        }
        public string ConnectionType{get;set;}
        public string Family{get;set;}
        public bool IsInitialized
        {
            get { return m_IsInitialized; }
            set
            {
                m_IsInitialized = value;
                NotifyOfPropertyChange(()=>IsInitialized);
            }
        }
        /// <summary>
        /// Only a subclass can set the firmware version; outside code can only read it.
        /// </summary>
        public Version FirmVersion { get { return m_FirmwareVersion; } protected set { m_FirmwareVersion = value; NotifyOfPropertyChange(() => FirmVersion); } }

        public string SerialNumber
        {
            get { return m_SerialNumber; }
            set
            {
                m_SerialNumber = value;
                NotifyOfPropertyChange(()=>SerialNumber);
            }
        }
        public IEventAggregator ConnectionBus
        {
            get { return m_ConnectionBus; }
            set
            {
                m_ConnectionBus = value;
                // Subscribes this device so the aggregator delivers published messages to it; the
                // value must not be null, since Subscribe is called on it directly.
                m_ConnectionBus.Subscribe(this);
            }
        }

        public List<UIEntityInfo> UIEntities { get; set; }
        public int Type{get;set;}
        public string Model{get;set;}

        #endregion

        #region Events
        public event EventHandler<StatusChangedEventArgs> StatusChanged;
        public event EventHandler<InitializationArgs<IInitializationParameters>> InitializationCompleted;
        public event EventHandler<RoutedPropertyChangedEventArgs<string>> NameChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<double>> InitializationProgress;
        #endregion

        public DeviceBase()
        {
            // Goes through the property setter, so a PropertyChanged notification for
            // IsInitialized is raised during construction.
            IsInitialized = false;
        }
        protected void OnStatusChanged(StatusChangedEventArgs e)
        {
            var temp = StatusChanged;
            if (temp != null)
            {
                // When handlers are attached, an Offline state clears IsInitialized before they
                // run, so they already see the device as uninitialized; the event is raised with a
                // null sender rather than this device.
                if(e.Status.State == DeviceLinkState.Offline)
                    IsInitialized = false;

                temp(null, e);
            }
        }
        protected virtual void OnInitializeCompleted(InitializationArgs<IInitializationParameters> arg)
        {
            var temp = InitializationCompleted;
            if(temp != null)
            {
                temp(this, arg);
            }
        }
        protected virtual void OnNameChanged(string newName)
        {
            var temp = NameChanged;
            if (temp != null)
            {
                // The old value is always an empty string, so handlers get only the new name.
                temp(this, new RoutedPropertyChangedEventArgs<string>(string.Empty, newName));  
            }
        }

        protected virtual void OnInitializationProgressChanged(double oldValue, double newValue)
        {
            var temp = InitializationProgress;
            if (temp != null)
            {
                temp(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
            }
        }

        public IRemotableConnection Connection {get;set;}
    }
}
