/*
 * Registers the Concert family's four device models by filling three lookup tables from the base
 * class, each keyed by a model's DeviceType constant. Each model is mapped to its own model type,
 * to one shared table that picks KHViewModel for firmware from 0.0 to 1.87, and to
 * KHGroupViewModel for grouping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Core.Framework.Plugins;
using MelviLix.Devices.Concert.ViewModels;

namespace MelviLix.Devices.Concert
{
    /// <summary>
    /// Class DevicePlugin
    /// </summary>
    [Export(typeof(IDevicePlugin))]
    public class DevicePlugin : DevicePluginBase
    {
        public override void Initialize()
        {
            ExportedModels.Add(KH5Model.DeviceType, typeof(KH5Model));
            ExportedModels.Add(KS5Model.DeviceType, typeof(KS5Model));
            ExportedModels.Add(KH3Model.DeviceType, typeof(KH3Model));
            ExportedModels.Add(KH2Model.DeviceType, typeof(KH2Model));

            // This one dictionary instance is added for all four device types below, so any change
            // to it applies to every one of them.
            var versionsViewModels = new Dictionary<FirmwareVersionRange, Type>
            {
                { new FirmwareVersionRange(new Version(0,0), new Version(1,87), true), typeof(KHViewModel) }
            };

            ExportedViewModels.Add(KH5Model.DeviceType, versionsViewModels);
            ExportedViewModels.Add(KS5Model.DeviceType, versionsViewModels);
            ExportedViewModels.Add(KH3Model.DeviceType, versionsViewModels);
            ExportedViewModels.Add(KH2Model.DeviceType, versionsViewModels);

            // Grouping
            ExportedGroups.Add(KS5Model.DeviceType, typeof (KHGroupViewModel));
            ExportedGroups.Add(KH5Model.DeviceType, typeof (KHGroupViewModel));
            ExportedGroups.Add(KH3Model.DeviceType, typeof (KHGroupViewModel));
            ExportedGroups.Add(KH2Model.DeviceType, typeof(KHGroupViewModel));
        }

    }
}
