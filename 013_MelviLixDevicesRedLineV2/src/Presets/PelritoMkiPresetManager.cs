/*
 * Imports and exports preset files for a KMTMKIBaseModel device. A descriptor supplies the preset
 * name, the ".mkip" extension and the supported type codes. Import loads a
 * Brd28KConfigurablePresetInfo from disk and passes it to the device's ImportConfiguration. Export
 * asks the device for its current configuration, stamps it with the target path and the device's
 * firmware version and type, and saves it. The device and save path are kept in fields, so each
 * call sets them before the helpers read them.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using MelviLix.Devices.BRD28K.Presets;
using Core.Framework.Services.Device;
using Core.Framework.Services.Preset;

using System.Threading.Tasks;

namespace MelviLix.Devices.RedLineV2.Presets
{
    internal sealed class KMTMKIPresetManagerDescriptor : IPresetManagerInfo
    {
        #region Members

        internal static string DefaultExt { get { return ".mkip"; } }

        #endregion

        #region Ctor

        public KMTMKIPresetManagerDescriptor()
        {
            // Device type codes that this preset manager accepts.
            SupportedDevices = new List<int>() {19, 16, 17, 20, 18};
        }

        #endregion

        #region IPresetManagerDescriptor Members

        public string PresetName
        {
            get { return "PELRITO MKI Presets"; }
        }

        public IList<int> SupportedDevices
        {
            get;
            private set;
        }

        public string DefaultExtension
        {
            get { return DefaultExt; }
        }

        public int Type
        {
            get { return 0; }
        }
        #endregion
    }

    /// <summary>
    /// Imports and exports device presets as files for PELRITO MKI devices.
    /// </summary>
    [Export(typeof (IPresetManager))]
    [Export(typeof (KMTMKIPresetManager))]
    public class KMTMKIPresetManager : IPresetManager
    {
        #region Helpers

        private KMTMKIBaseModel m_device;
        private string m_saveFilePath;

        #endregion

        #region IPresetManager Members

        public IPresetManagerInfo PresetInfo
        {
            get { return m_presetInfo; }
        }

        public async Task Import(string filepath, IDevice dev, bool showOption)
        {
            // dev must be a KMTMKIBaseModel. If it is not, the `as` cast leaves m_device null and
            // ImportHelper fails when it dereferences it.
            m_device = dev as KMTMKIBaseModel;

            var presetInfo = PresetProvider.Load<Brd28KConfigurablePresetInfo>(filepath);

            ImportHelper(presetInfo);
        }

        public async Task Export(string filepath, IDevice dev, bool showOption)
        {          
            m_device = dev as KMTMKIBaseModel;

            // This must be set before ExportHelper runs, because ExportHelper reads the field
            // rather than taking the path as an argument.
            m_saveFilePath = filepath;
                 

            showOption = false;          

            var presetInfo = await m_device.ExportConfiguration();
            
            // Passing silent = true suppresses the "Preset Saved" message box in ExportHelper.
            ExportHelper(presetInfo, true);

        }

        #endregion

        #region Ctor

        [ImportingConstructor]
        public KMTMKIPresetManager()
        {
            m_presetInfo = new KMTMKIPresetManagerDescriptor();
        }

        #endregion

        #region Private Methods
        
        private void ImportHelper(IPresetInfo presetInfo)
        {
            m_device.ImportConfiguration(presetInfo);
        }

        private void ExportHelper(IPresetInfo presetInfo, bool silent)
        {
            // This assumes the configuration returned by ExportConfiguration is a
            // Brd28KPresetInfo. The path, firmware version and device type are overwritten from
            // the current device before saving.
            var presetToSave = presetInfo as Brd28KPresetInfo;
            presetToSave.FilePath = m_saveFilePath;
            presetToSave.FwVersion = m_device.FirmVersion;
            presetToSave.DeviceType = m_device.Type;

            PresetProvider.Save(presetToSave, false);

            if (!silent) MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        #endregion

        #region Helpers

        private KMTMKIPresetManagerDescriptor m_presetInfo;

        #endregion
    }
}
