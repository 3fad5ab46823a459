/*
 * Builds device models and their view models in answer to DeviceFactoryRequest messages, using the
 * types that device plugins export. All imported plugins are initialized once in the constructor.
 * A FactorizeDevice request maps a numeric device type to a model type, resolves that type from
 * the IoC container, fills it from the request and passes it to a callback. A FactorizeViewModel
 * request chooses a view model type for an existing device by its type and firmware version,
 * resolves it the same way and binds the device to it. Exceptions are logged rather than reported
 * to the sender.
 */
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Common;
using Core.Framework.Plugins;
using Core.Framework.Services;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Core.Modules.Factory
{
    [Export(typeof(DeviceFactory))]
    public class DeviceFactory : IFactoryProviderBase, IHandle<DeviceFactoryRequest>
    {
        private IEventAggregator m_events;
        private IDataProvider m_provider;
        ILog m_log;
        /// <summary>
        /// Copy of the imported plugins; each is initialized once here and searched again on every
        /// request.
        /// </summary>
        private List<IDevicePlugin> m_devicePlugins;


        [ImportingConstructor]
        public DeviceFactory(IEventAggregator Event, IDataProvider DataProvider, [ImportMany] IEnumerable<IDevicePlugin> devicePlugins)
        {
            m_provider = DataProvider;
            m_events = Event;
            m_events.Subscribe(this);

            m_log = LogManager.GetLog(GetType());
            m_devicePlugins = new List<IDevicePlugin>(devicePlugins);
            if (m_devicePlugins != null) {
                m_devicePlugins.ForEach(x =>
                    {
                        x.Initialize();
                        m_log.Info("Initializing Device Plugin {0}",x);
                    });
            }
        }

        #region IHandler
        void IHandle<DeviceFactoryRequest>.Handle(DeviceFactoryRequest message)
        {
            try
            {
                // Requests with any other command are ignored.
                if (message.Command == DeviceFactoryAvailableCommand.FactorizeViewModel)
                {
                    DeviceFactoryRequest request = message;
                    // Both values are read with as, so a value of the wrong type becomes null;
                    // without a device nothing is built.
                    IDevice dev = request.Parameters[DeviceFactoryAvailableParameters.Device] as IDevice;
                    Action<object> factorizedCallback = request.Parameters[DeviceFactoryAvailableParameters.FactorizedCallback] as Action<object>;
                    if (dev != null)
                    {
                        Type typeToFactor = null;
                        // Only the first plugin that exports a view model entry for the device
                        // type is used, and within it the type is chosen in three steps.
                        var devicesPlugin =
                            m_devicePlugins.FirstOrDefault(
                                x =>
                                {
                                    var foundType =
                                        x.ExportedViewModels.FirstOrDefault(y => (Int32)y.Key == dev.Type);
                                    // FirstOrDefault returns a default pair when nothing matches,
                                    // so comparing with default detects a missing entry.
                                    if (!foundType.Equals(default(KeyValuePair<object, IDictionary<FirmwareVersionRange, Type>>)))
                                    {
                                        //Search Specific
                                        var possibleTypes = foundType.Value;
                                        // First choice is the first range whose IsContained
                                        // accepts the device's firmware version, in the
                                        // dictionary's enumeration order.
                                        var range = possibleTypes.FirstOrDefault(z => z.Key.IsContained(dev.FirmVersion));
                                        
                                        if(!range.Equals(default(KeyValuePair<FirmwareVersionRange,Type>))){
                                            typeToFactor = range.Value;
                                            return true;
                                        }
                                        // Second choice is a range flagged CanBeUsedAsDefault;
                                        // failing that, UnsupportedDeviceViewModel is used, so a
                                        // plugin that lists the device type always yields a type.
                                        var defRange = foundType.Value.FirstOrDefault(z => z.Key.CanBeUsedAsDefault);
                                        if (!defRange.Equals(default(KeyValuePair<FirmwareVersionRange, Type>)))
                                        {
                                            typeToFactor = defRange.Value;
                                            return true;
                                        }
                                        
                                        //Take Default
                                        typeToFactor = typeof(UnsupportedDeviceViewModel);
                                        return true;
                                    }
                                    // Plugins with no entry for the device type are skipped.
                                    return false;
                                });
                        // The chosen type's full name serves as the key for the container lookup.
                        GenericDeviceViewModel devViewModel = IoC.Get<GenericDeviceViewModel>(typeToFactor.FullName);
                        if (devViewModel != null)
                        {
                            
                            // The device is bound before the callback runs, and the callback runs
                            // on the handling thread rather than being posted to the UI thread.
                            devViewModel.SetModel(dev);
                            if (factorizedCallback != null)
                                factorizedCallback(devViewModel);
                        }
                        

                    }

                }
                else if (message.Command == DeviceFactoryAvailableCommand.FactorizeDevice)
                {
                    DeviceFactoryRequest request = message;
                    var connection = request.Parameters[DeviceFactoryAvailableParameters.Connection] as IRemotableConnection;
                    // The Int32 casts throw for null or non-integer values; such exceptions are
                    // caught and logged below.
                    var type = (Int32)request.Parameters[DeviceFactoryAvailableParameters.Type];
                    var name = request.Parameters[DeviceFactoryAvailableParameters.Name] as String;
                    var id = (Int32)request.Parameters[DeviceFactoryAvailableParameters.ID];
                    var serialNumber = (String)request.Parameters[DeviceFactoryAvailableParameters.SerialNumber];
                    Action<IDevice> factorizedCallback = request.Parameters[DeviceFactoryAvailableParameters.FactorizedCallback] as Action<IDevice>;
                    
                    var errorCallback = request.Parameters[DeviceFactoryAvailableParameters.ErrorCallback] as Action<Int32>;

                    // A connection, a known type and a name are all required; otherwise the error
                    // callback receives the device ID on the UI thread.
                    if (connection != null && type != (Int32)DeviceType.Unknown && name != null)
                    {
                        // The loop below checks every plugin, so when several export the same type
                        // key, the last one in list order wins.
                        Type typeToFactor = null;
                        //Search For Specific Sub-Type
                        m_devicePlugins.ForEach(x =>
                            {
                                var foundType = x.ExportedModels.FirstOrDefault(y => (Int32)y.Key == type);
                                if (!foundType.Equals(default(KeyValuePair<object, Type>)))
                                {
                                    typeToFactor = x.ExportedModels[type];
                                }
                            });
                        IDevice dev = IoC.Get<IDevice>(typeToFactor.FullName);
                        if (dev != null)
                        {
                            dev.Name = name;
                            dev.ID = id;
                            // A new device starts online, ready and not busy.
                            dev.Status = new DeviceStatus { State = DeviceLinkState.Online, SubState = DeviceState.Ready, IsBusy = false };
                            dev.ConnectionType = connection.Name;
                            dev.Connection = connection;
                            dev.Type = type;
                            dev.SerialNumber = serialNumber;

                            // Called directly on the handling thread, unlike the error callback.
                            factorizedCallback(dev);
                        }

                    }
                    else { Execute.BeginOnUIThread(()=> errorCallback(id)); }
                }


            }
            catch (Exception e)
            {
                // Any exception is only logged, so the sender receives neither callback.
                m_log.Warn("Error Factorizing device/ viewModel");
                m_log.Error(e);
            }
        }
        #endregion

    }
}
