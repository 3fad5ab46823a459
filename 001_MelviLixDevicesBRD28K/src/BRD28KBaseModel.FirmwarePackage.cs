/*
 * Uploads a firmware package to the device, sending whichever of DSP firmware, presets and MCU
 * firmware the parsed file contains, in that order, and then loads a default preset if one is set.
 * Progress is raised as old/new value pairs on a 0–100 scale, with about 33 points for each stage.
 * The device is then queried again and Initialize runs before KARBUS_OK is returned.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        protected async Task<SetParameterCompletedEventArgs> UpdateFirmwarePackage(string filepath)
        {
            FirmwarePackageDataProvider.FirmwarePackageDescriptor package = FirmwarePackageDataProvider.GetDataToUpload(filepath);
            ChangeStatus(DeviceState.Busy);

            // A first 1-point step moves the bar from 0 to 1 before any upload starts.
            double step = 1d;
            double progress = 0d;
            double previous = progress;
            progress += step;
            OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(previous, progress));

            if (package.DspFwData != null)
            {
                // The DSP operation gets the current progress and a 33-point span, and progress is
                // then set to 33 wherever the operation ended.
                await DspFirmwareUpdateOperation(package.DspFwData, package.DspFirmwareVersion, progress, 33d);
                progress = 33d;
            }

            if (package.PresetsData != null)
            {
                // Each preset gets an equal share of 33 points. For example, 11 presets give 3
                // points each, taking progress from 33 to 66. An empty map runs no iterations, so
                // the step is never added.
                step = 33f / package.PresetsData.Count;
                foreach (KeyValuePair<int, byte[]> preset in package.PresetsData)
                {
                    await ImportPreset(preset.Key, preset.Value);
                    previous = progress;
                    progress += step;
                    OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(previous, progress));
                }
            }

            if (package.McuFwData != null)
            {
                await uCFirmwareUpdateOperation(package.McuFwData, progress, 33d);
                OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(75d, 100d));
            }

            if (package.DefaultPresetId >= 0)
            {
                await LoadPreset(package.DefaultPresetId);
            }

            await GetMuFirmwareVersion();
            await EEPReadBlk(16441, 2);

            Initialize();
            // Reporting a change from 100 to 0 marks the end of the update and resets the progress
            // value.
            OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(100d, 0d));
            return new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK);
        }

        /// <summary>
        /// The slot's name and validity are read again after saving, and the save result is
        /// returned unchanged.
        /// </summary>
        protected async Task<PresetLoadedSavedEventArgs> SavePresetAndRefresh(int presetid, string presetName)
        {
            PresetLoadedSavedEventArgs result = await SavePreset(presetid, presetName);
            await GetPresetName(presetid);
            await CheckPresetValidity(presetid);
            return result;
        }

        #region Nested Types

        public enum RebootMode
        {
            Reboot = 0x02,
            ResetAfterProgramming = 0x03
        }
        #endregion
    }
}
