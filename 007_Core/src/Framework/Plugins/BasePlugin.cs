/*
 * Plugin contracts in which every module has an Initialize step; UI plugins export view types by
 * key, and device plugins export model, group and view-model types.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Core.Framework.Instruments;

namespace Core.Framework.Plugins
{
    public interface IModule
    {
        void Initialize();
    }

    public interface IUIPlugin : IModule
    {
        IDictionary<object, Type> ExportedUI { get; }
    }

    public interface IDevicePlugin : IModule
    {
        IDictionary<object, Type> ExportedModels { get; }
        /// <summary>
        /// View-model types are keyed first and then by firmware version range, so one key can map
        /// to several types.
        /// </summary>
        IDictionary<object, IDictionary<FirmwareVersionRange, Type>> ExportedViewModels { get; }
        IDictionary<object, Type> ExportedGroups { get; }
    }
}
