/*
 * Base for device plugins that holds three registries keyed by arbitrary objects: model types,
 * group types, and view-model types chosen per firmware version range. Derived classes fill the
 * fields, and each property returns the field's own dictionary rather than a copy, so changes show
 * through it.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Plugins
{
    public abstract class DevicePluginBase : IDevicePlugin
    {
        public abstract void Initialize();

        public IDictionary<object, Type> ExportedModels
        {
            get { return m_ExportedModels; }
        }

        public IDictionary<object, IDictionary<FirmwareVersionRange,Type>> ExportedViewModels
        {
            get { return m_ExportedViewModels; }
        }

        public IDictionary<object, Type> ExportedGroups
        {
            get { return m_ExportedGroups; }
        }

        protected Dictionary<object, Type> m_ExportedModels = new Dictionary<object, Type>();
        public Dictionary<object, IDictionary<FirmwareVersionRange,Type>> m_ExportedViewModels = new Dictionary<object, IDictionary<FirmwareVersionRange,Type>>();
        public Dictionary<object, Type> m_ExportedGroups = new Dictionary<object, Type>();

    }
}
