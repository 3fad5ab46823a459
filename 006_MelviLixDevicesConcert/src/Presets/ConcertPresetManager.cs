/*
 * Moves a Concert device's configuration between the device and preset files through
 * PresetProvider. Import loads a Brd28KPresetInfoWhitFir from the path and passes it to the
 * device's ImportConfiguration. Export awaits the device's ExportConfiguration, and ExportHelper
 * then stamps the result with the save path, firmware version and device type before saving it.
 * The device and save path are held in fields between calls, so ExportHelper depends on Export
 * having set them first.
 */
using System;
using System.Threading.Tasks;
using Core.Framework.Services.Preset;
using Core.Framework.Services.Device;
using System.ComponentModel.Composition;
using MelviLix.Devices.BRD28K.Presets;
using System.Windows;

namespace MelviLix.Devices.Concert.Presets
{
    [Export(typeof(IPresetManager))]
    [Export(typeof(ConcertPresetManager))]
    public class ConcertPresetManager : IPresetManager
    {
        /// <summary>
        /// Reassigned from the dev argument on every Import and Export call; ExportHelper reads it.
        /// </summary>
        private ConcertBaseModel m_device = null;
        private string m_saveFilePath; 
        private ConcertPresetManagerDescriptor m_presetInfo;

        public IPresetManagerInfo PresetInfo
        {
            get
            {
                return m_presetInfo;
            }
        }

        [ImportingConstructor]
        public ConcertPresetManager()
        {
            m_presetInfo = new ConcertPresetManagerDescriptor();
        }

        
        public async Task Import(string filepath, IDevice dev, bool showOption)
        {
            m_device = dev as ConcertBaseModel;
            // The file is read as the same preset type that ExportHelper casts to before saving.
            Brd28KPresetInfoWhitFir info = PresetProvider.Load<Brd28KPresetInfoWhitFir>(filepath);
            m_device.ImportConfiguration(info);
        }
        public async Task Export(string filepath, IDevice dev, bool showOption)
        {
            m_device = dev as ConcertBaseModel;
            m_saveFilePath = filepath;
            showOption = false;
            IPresetInfo preset = await m_device.ExportConfiguration();

            // Passing silent as true means no confirmation box appears after this save.
            ExportHelper(preset, true);
        }

        private void ImportHelper(IPresetInfo presetInfo)
        {
            m_device.ImportConfiguration(presetInfo);
        }

        private void ExportHelper(IPresetInfo presetInfo, bool silent)
        {
            var tmp = presetInfo as Brd28KPresetInfoWhitFir;
            // The three fields are overwritten from manager state, so the saved preset records its
            // destination and the firmware and type of the device that produced it.
            tmp.FilePath = this.m_saveFilePath;
            tmp.FwVersion = m_device.FirmVersion;
            tmp.DeviceType = m_device.Type;

            PresetProvider.Save(tmp,false);

            if (!silent)
                MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
