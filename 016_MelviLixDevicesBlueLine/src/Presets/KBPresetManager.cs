using System;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using System.ComponentModel.Composition;
using Core.Framework.Services.Device;
using Core.Framework.Services;
using Core.Framework.Services.Preset;
using Core.Devices.RedLine.Preset;

namespace MelviLix.Devices.BlueLine.Presets
{
    /// <summary>
    /// Exported under both its own type and IPresetManager, so it can be imported directly or found
    /// among the preset managers.
    /// </summary>
    [Export(typeof(KBPresetManager))]
    [Export(typeof(IPresetManager))]
    public class KBPresetManager : IPresetManager
    {
        private IWindowManager _winManager;
        private IDataProvider _dataProvider;

        /// <summary>
        /// Holds the device from the latest Import or Export call, so one instance serves one
        /// device at a time.
        /// </summary>
        private KBDevice device;
        private string saveFilePath;

        /// <summary>
        /// Preset Info contains the generic parameter and state of the manager.
        /// </summary>
        public IPresetManagerInfo PresetInfo
        {
            get { return _presetInfo; }
        }
        private KBPresetManagerInfo _presetInfo;


        /// <summary>
        /// MEF supplies the window manager and data provider; the manager info is built once here
        /// and never replaced.
        /// </summary>
        [ImportingConstructor()]
        public KBPresetManager(IWindowManager winManager, IDataProvider dataProvider)
        {
            _winManager = winManager;
            _dataProvider = dataProvider;
            _presetInfo = new KBPresetManagerInfo();
        }

        #region IPresetManagerEndpoints

        /// <summary>
        /// Import preset.
        /// </summary>
        /// <param name="filepath">Filepath of preset file.</param>
        /// <param name="dev">Device to import the preset file.</param>
        /// <param name="showOption">Ignored; the preset is always imported without an option window.</param>
        public async Task Import(string filepath, IDevice dev, bool showOption)
        {
            // A device that is not a KBDevice becomes null here, and the callback then throws when
            // it is used.
            device = dev as KBDevice;
            // The file is loaded before anything reaches the device, so a load failure leaves the
            // device's settings unchanged.
            KBPresetInfo _preset = KBPreset.Load(filepath);
            ImportCallBack(_preset);
        }

        /// <summary>
        /// Export preset.
        /// </summary>
        /// <param name="filepath">Filepath to save.</param>
        /// <param name="dev">Device to export the preset file.</param>
        /// <param name="showOption">Ignored; the preset is always exported without an option window.</param>
        public async Task Export(string filepath, IDevice dev, bool showOption)
        {
            device = dev as KBDevice;
            // Stored in a field because the export callbacks read the path from here, not from a
            // parameter.
            saveFilePath = filepath;
            // Passing true keeps the export silent, so no message box appears during an export.
            ExportCallBack(device.ExportConfiguration(), true);
        }

        private void ImportCallBack(KBPresetInfo presetInfo)
        {

            device.ImportConfiguration(presetInfo);
        }

        /// <summary>
        /// Export Config pb-block
        /// </summary>
        private void ExportCallBack(KBPresetInfo presetInfo)
        {
            // Firmware version and device type are stamped onto the preset just before saving, so
            // each file records its source device.
            presetInfo.FwVersion = device.FirmVersion;
            presetInfo.DeviceType = device.Type;
            KBPreset.Save(presetInfo, saveFilePath);
            MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Same as the other overload, except the confirmation box is shown only when silent is
        /// false.
        /// </summary>
        private void ExportCallBack(KBPresetInfo presetInfo, bool silent)
        {
            presetInfo.FwVersion = device.FirmVersion;
            presetInfo.DeviceType = device.Type;
            KBPreset.Save(presetInfo, saveFilePath);
            if (!silent)
                MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

    }
}
