#region

using System.Collections.Generic;
using System.ComponentModel.Composition;
using Core.Framework.Plugins;

#endregion

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    ///     Description of Plugin.
    /// </summary>
    [Export(typeof(IDevicePlugin))]
    public class Plugin : DevicePluginBase
    {
        /// <summary>
        /// Every Add below throws on a duplicate key, so each product ID may appear only once in
        /// each table, and this method can run only once per instance.
        /// </summary>
        public override void Initialize()
        {
            //The DeviceFactory needs to know where to find
            //the class for different Product IDs.
            m_ExportedModels.Add(PELRITO21Model.DeviceType, typeof(PELRITO21Model));
            m_ExportedModels.Add(KF12MTModel.DeviceType, typeof(KF12MTModel));
            m_ExportedModels.Add(PELRITO18Model.DeviceType, typeof(PELRITO18Model));
            m_ExportedModels.Add(PELRITO12Model.DeviceType, typeof(PELRITO12Model));

            //The ViewModelLocator needs to know where to find
            //the class for different Product IDs and versions.
            Dictionary<FirmwareVersionRange, System.Type> exportedViewModels = new Dictionary<FirmwareVersionRange, System.Type>();

            // Original models: firmware from 0.0 up to 1.74547 resolves to PELRITOViewModel. The flag
            // is false here but true for the MKI range below; what it means is set by
            // FirmwareVersionRange.
            exportedViewModels.Add(
               new FirmwareVersionRange(
                  new System.Version(0, 0),
                  new System.Version(1, 74547), false),
               typeof(ViewModels.PELRITOViewModel));

            // All four original models share this one dictionary instance, so a change to it
            // applies to all of them.
            m_ExportedViewModels.Add(PELRITO21Model.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(KF12MTModel.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(PELRITO18Model.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(PELRITO12Model.DeviceType, exportedViewModels);

            // The original models share one group view model type, so they are grouped together.
            m_ExportedGroups.Add(PELRITO21Model.DeviceType, typeof(ViewModels.PELRITOGroupViewModel));
            m_ExportedGroups.Add(KF12MTModel.DeviceType, typeof(ViewModels.PELRITOGroupViewModel));
            m_ExportedGroups.Add(PELRITO18Model.DeviceType, typeof(ViewModels.PELRITOGroupViewModel));
            m_ExportedGroups.Add(PELRITO12Model.DeviceType, typeof(ViewModels.PELRITOGroupViewModel));

            //The DeviceFactory needs to know where to find
            //the class for different Product IDs.
            m_ExportedModels.Add(PELRITO21MKIModel.DeviceType, typeof(PELRITO21MKIModel));
            m_ExportedModels.Add(PELRITO12MKIModel.DeviceType, typeof(PELRITO12MKIModel));
            m_ExportedModels.Add(PELRITO18MKIModel.DeviceType, typeof(PELRITO18MKIModel));
            m_ExportedModels.Add(PELRITO218MKIModel.DeviceType, typeof(PELRITO218MKIModel));
            m_ExportedModels.Add(KF12MTMKIModel.DeviceType, typeof(KF12MTMKIModel));

            //The ViewModelLocator needs to know where to find
            //the class for different Product IDs and versions.
            exportedViewModels = new Dictionary<FirmwareVersionRange, System.Type>();

            // MKI models: firmware from 0.0 up to 1.13 resolves to KMTMKIViewModel, with the flag
            // set to true.
            exportedViewModels.Add(
                 new FirmwareVersionRange(
                     new System.Version(0, 0),
                     new System.Version(1, 13), true),
                 typeof(ViewModels.KMTMKIViewModel));

            m_ExportedViewModels.Add(PELRITO21MKIModel.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(PELRITO12MKIModel.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(PELRITO18MKIModel.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(PELRITO218MKIModel.DeviceType, exportedViewModels);
            m_ExportedViewModels.Add(KF12MTMKIModel.DeviceType, exportedViewModels);

            m_ExportedGroups.Add(PELRITO21MKIModel.DeviceType, typeof(ViewModels.KMTMKIGroupViewModel));
            m_ExportedGroups.Add(PELRITO12MKIModel.DeviceType, typeof(ViewModels.KMTMKIGroupViewModel));
            m_ExportedGroups.Add(PELRITO18MKIModel.DeviceType, typeof(ViewModels.KMTMKIGroupViewModel));
            m_ExportedGroups.Add(PELRITO218MKIModel.DeviceType, typeof(ViewModels.KMTMKIGroupViewModel));
            m_ExportedGroups.Add(KF12MTMKIModel.DeviceType, typeof(ViewModels.KMTMKIGroupViewModel));
        }
    }
}
