/*
 * Device queries for the BRD28K model: firmware version reads, an LCD screen capture, a link-state
 * probe, mute threshold get and set, a DSP version write and preset import. Most single-request
 * calls pass a KarbusRequestFactory request for this device's ID, a completion handler and a
 * prefilled result object to StatusDependentCommandInvokerHelper. The LCD capture instead reads
 * blocks one after another, reports progress and saves a bitmap. The probe reuses the firmware
 * query to switch the link between Online and Offline.
 */
using MelviLix.Devices.BRD28K.Audio.Components.Models;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MelviLix.Devices.BRD28K.Audio.Components;
using Core.Framework.Services.Device;
using MelviLix.Audio.Components;
using System.Threading.Tasks;
using Core.Framework.Services.Events;
using Core.Framework;
using Core.Framework.Utility;
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K
{
    /// <summary>
    /// Loudspeaker Model Base.
    /// </summary>
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        /// <summary>
        /// Gets the MCU firmware version.
        /// </summary>
        /// <returns></returns>
        internal async Task<GetFirmwareVersionCompletedEventArgs> GetMuFirmwareVersion()
        {
            var result = await StatusDependentCommandInvokerHelper
                (KarbusRequestFactory.GetMcuFirmwareVersion(ID), OnGetFwVersionCompleted, new GetFirmwareVersionCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, new Version()));
            return result;
        }

        /// <summary>
        /// Gets the User interface LCD view image.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <returns></returns>
        internal async Task<GetValueCompleteddEventArgs<List<byte>>> GetLcdImage(string filepath)
        {
            List<byte> DataArray = new List<byte>();
            // The device is marked Busy for the whole capture and set back to Ready only after the
            // bitmap has been written.
            this.ChangeStatus(DeviceState.Busy);
            OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(0, 0.1));
            // Each of the 240 blocks advances progress by 100/240, about 0.4167, so the last block
            // brings it to about 100.
            double temp = 100.0 / 240;
            double progress = 0;

            // Blocks are awaited one at a time, so their bytes are appended to DataArray in block
            // order.
            for (int i = 0; i < 240; i++)
            {
                ReadDataBlockEventArgs readDataBlockResult = await LcdRead(i);
                DataArray.AddRange(readDataBlockResult.Data.ToArray());
                // Arguments are evaluated left to right, so the old value is read before the
                // increment: block 0 reports (0, 0.4167), block 1 reports (0.4167, 0.8333).
                OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progress, progress += temp));
            }
            OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(progress, 100));
            // The collected raw bytes are saved to filepath with the dimensions 320 by 240 and the
            // value 2.
            Utilits.RawByteToBitmapSaver(DataArray.ToArray(), 320, 240, 2, filepath);
            // Progress is reset to 0 once the file has been saved.
            OnFirmwareUpdateProgressChanged(new RoutedPropertyChangedEventArgs<double>(100, 0));
            this.ChangeStatus(DeviceState.Ready);
            return new GetValueCompleteddEventArgs<List<byte>>(KarbusProtocolManager.KARBUS_OK, Guid.Empty, DataArray);
        }

        /// <summary>
        /// Probes the controller firmware version and updates the link state.
        /// </summary>
        internal async void GetuCFirmwareVersionProbe()
        {
            var result = await GetMuFirmwareVersion();
            // The link is set Offline only on a failed reply while not already Offline.
            if (result.Result != KarbusProtocolManager.KARBUS_OK && Status.State != DeviceLinkState.Offline)
                ChangeStatus(DeviceLinkState.Offline);
            else if (Status.State == DeviceLinkState.Offline && result.Result == KarbusProtocolManager.KARBUS_OK)
            {
                this.ChangeStatus(DeviceLinkState.Online);
                // Initialize runs after the status has been changed to Online.
                this.Initialize();
            }
        }

        internal async Task<GetValueCompleteddEventArgs<ushort>> GetMuteThreshold()
        {
            var response = await StatusDependentCommandInvokerHelper
                (KarbusRequestFactory.MicroGetThreshold(ID), OnGetMuteThresholdCompleted, new GetValueCompleteddEventArgs<ushort>(KarbusProtocolManager.KARBUS_OK, Guid.Empty, 0));
            return response;
        }

        internal async Task<SetParameterCompletedEventArgs> SetMuteThreshold(ushort threshold)
        {
            var response = await StatusDependentCommandInvokerHelper
                 (KarbusRequestFactory.MicroSetThreshold(ID, threshold), OnGetMuteThresholdCompleted, new SetParameterCompletedEventArgs(KarbusProtocolManager.KARBUS_OK));
            return response;
        }

        internal async Task<ReadDataBlockEventArgs> SetDspFirmwareVersion(Version v)
        {
            // Only Major and Minor are kept, each cut to 8 bits. For example, version 2.5 becomes
            // {2, 5}.
            byte[] data = new byte[] { (byte)v.Major, (byte)v.Minor };

            // The two version bytes are written at EEPROM address 0x4039.
            ReadDataBlockEventArgs response = await EEPWriteBlock(0x4039, data, 2);
            return response;
        }

        /// <summary>
        /// Imports the presets.
        /// </summary>
        /// <param name="presetid">The preset identifier.</param>
        /// <param name="preset">The preset.</param>
        /// <returns></returns>
        public async Task ImportPresets(int presetid, byte[] preset)
        {
            // The preset is imported and then loaded under the same id. Neither result is
            // inspected.
            this.ChangeStatus(DeviceState.Busy);
            ImportPresetCompletedEventArgs reqMsg = await ImportPreset(presetid, preset);
            PresetLoadedSavedEventArgs resMsg = await LoadPreset(presetid);
        }
    }
}
