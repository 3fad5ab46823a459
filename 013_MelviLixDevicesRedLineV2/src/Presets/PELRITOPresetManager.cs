/*
 * Reads and writes preset files for PELRITO-based devices, and is exported through MEF both as
 * IPresetManager and as its own type. Import loads a Brd28KPresetInfo through PresetProvider and
 * hands it to the device. Export awaits the device's configuration, stamps it with the target
 * path, firmware version and device type, and saves it through PresetProvider. Each call stores
 * its device, and for Export its path, in fields that the callbacks then read.
 */
#region

using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Preset;
using System.Windows;

#endregion

namespace MelviLix.Devices.RedLineV2.Presets
{
    /// <summary>
    ///     Preset I/O Management for BRD28K based DSPs.
    /// </summary>
    [Export(typeof(IPresetManager))]
    [Export(typeof(PELRITOPresetManager))]
    public class PELRITOPresetManager : IPresetManager
    {
        private IWindowManager _winManager;
        private IDataProvider _dataProvider;
        /// <summary>
        /// Holds the device from the latest Import or Export call and is read by the callbacks.
        /// </summary>
        private PELRITOBaseModel device;
        private string saveFilePath;
        private PELRITOPresetManagerInfo _presetInfo;

        public IPresetManagerInfo PresetInfo
        {
            get
            {
                return _presetInfo;
            }
        }

        [ImportingConstructor]
        public PELRITOPresetManager(IWindowManager winManager, IDataProvider dataProvider)
        {
            _winManager = winManager;
            _dataProvider = dataProvider;
            // Created once, so PresetInfo returns this same instance for the life of the manager.
            _presetInfo = new PELRITOPresetManagerInfo();
        }

        #region Import Export async Tasks

        /// <summary>
        /// Import a preset file.
        /// </summary>
        public async Task Import(string filepath, IDevice dev, bool showOption)
        {
            // If dev is not a PELRITOBaseModel, device becomes null and the callback fails. The load
            // itself runs on the calling thread, because nothing is awaited here.
            device = dev as PELRITOBaseModel;
            ImportCallBack(PresetProvider.Load<Brd28KPresetInfo>(filepath));
        }

        /// <summary>
        /// Exports a preset file.
        /// </summary>
        public async Task Export(string filepath, IDevice dev, bool showOption)
        {
            device = dev as PELRITOBaseModel;
            // Must be set before ExportCallBack runs, because that callback reads the path from
            // this field.
            saveFilePath = filepath;
            // The awaited configuration is passed to the two-argument callback below.
            IPresetInfo presetInfo = await device.ExportConfiguration();
            // Passing true for silent means the "Preset Saved" message box is not shown on this
            // path.
            ExportCallBack(presetInfo, true);
        }

        #endregion

        private void ImportCallBack(IPresetInfo presetInfo)
        {
            device.ImportConfiguration(presetInfo);
        }

        private void ExportCallBack(IPresetInfo presetInfo)
        {
        }

        private void ExportCallBack(IPresetInfo presetInfo, bool silent)
        {
            Brd28KPresetInfo pInfo = presetInfo as Brd28KPresetInfo;
            // The device firmware version and type are copied into the info so the saved file
            // records them alongside its path.
            pInfo.FilePath = saveFilePath;
            pInfo.FwVersion = device.FirmVersion;
            pInfo.DeviceType = device.Type;
            PresetProvider.Save(pInfo, false);
            if (!silent) MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
