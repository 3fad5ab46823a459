/*
 * Preset handling for the device model, where most operations send one protocol request built by
 * KarbusRequestFactory and return a typed result. Query, load and save go through
 * StatusDependentCommandInvokerHelper, together with a completion handler and a prepared OK result
 * that carries the preset id. Reading the last selected preset reads one byte at
 * LAST_PRESET_ID_ADDR from the device when the link is online, and otherwise substitutes a local
 * one-byte block. Importing a preset is a fixed sequence of awaited calls: select flash area,
 * erase it, program 48 chunks, set validity, re-check validity, then read the name. Each step
 * raises a progress event.
 */
using System.IO;
using System.Runtime.Remoting.Contexts;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Audio.Components;
using MelviLix.Protocols.Zalsara;
using System;
using System.IO.Packaging;
using System.Threading.Tasks;
using System.Windows;


namespace MelviLix.Devices.BRD28K
{

    public abstract partial class BRD28KBaseModel
        : DeviceBase, IHandle<ConnectionResponse>
    {
        /// <summary>
        /// The prepared result uses KARBUS_OK, the given preset id and a zero third argument.
        /// </summary>
        public async Task<PresetValidityCompletedEventArgs> CheckPresetValidity(int presetId)
        {
            return await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.MicroCheckPresetValidity(ID, presetId), OnCheckPresetValidityCompleted,
                new PresetValidityCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, presetId, 0));

        }

        public async Task<PresetLoadedSavedEventArgs> GetLastSelectedPreset()
        {
            // Only an online link reaches the device; any other state takes the offline branch
            // below.
            if (Status.State == DeviceLinkState.Online)
            {
                // Requests a block of length 1 starting at LAST_PRESET_ID_ADDR.
                var response = await Connection.RequestInvokerAsync<ConnectionRequest, ConnectionResponse>(KarbusRequestFactory.EepReadBlk(ID, LAST_PRESET_ID_ADDR, 1)) as KarbusResponce;
                var req = response.Args as ReadDataBlockEventArgs;
                return EEPReadBlockHelper<PresetLoadedSavedEventArgs>(req);

            }
            else
            {
                // Offline, a KARBUS_OK block holding a single zero byte is passed to the same
                // helper, so both branches produce their result the same way.
                return EEPReadBlockHelper<PresetLoadedSavedEventArgs>(new ReadDataBlockEventArgs(KarbusProtocolManager.KARBUS_OK, 1, LAST_PRESET_ID_ADDR, new MemoryStream(new byte[1])));

            }
        }

        public async Task<PresetLoadedSavedEventArgs> SelectAndLoadPreset(int presetId)
        {
            // The prepared result carries KARBUS_OK and the requested preset id.
            return await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.MicroLoadPreset(ID, presetId), OnPresetLoaded,
                new PresetLoadedSavedEventArgs(KarbusProtocolManager.KARBUS_OK, presetId));
        }

        public async Task<PresetLoadedSavedEventArgs> SaveCurrentPreset(int presetid, string presetName)
        {
            // The preset name travels inside the save request; the prepared result carries only
            // the id.
            return await this.StatusDependentCommandInvokerHelper(KarbusRequestFactory.MicroSavePreset(ID, presetid, presetName), OnPresetSaved,
                new PresetLoadedSavedEventArgs(KarbusProtocolManager.KARBUS_OK, presetid));
        }

        /// <summary>
        /// preset must hold at least 48 × 128 = 6144 bytes, or the Array.Copy in the loop throws.
        /// Each failing device step raises the completion event with KARBUS_ERROR and returns at
        /// once, leaving the later steps undone.
        /// </summary>
        public async Task<ImportPresetCompletedEventArgs> ImportPreset(int presetid, byte[] preset)
        {
            var operationProgress = 0;
            var operationProgressFinalize = 0;
            // Flash areas for presets are addressed as 80 plus the preset id, so preset 3 uses
            // area 83. The erase below must target the same area.
            var response = await SelectFlashArea(80 + presetid);
            if (response.Result == KarbusProtocolManager.KARBUS_ERROR)
            {
                var res = new ImportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                                              string.Empty, presetid);
                OnPresetImportationCompleted(res);
                return res;
            }
            // Progress events carry a previous and a new value; after selection they report 0 to
            // 10.
            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            response = await EraseFlashArea(80 + presetid);
            if (response.Result == KarbusProtocolManager.KARBUS_ERROR)
            {
                var res = new ImportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                                              string.Empty, presetid);
                OnPresetImportationCompleted(res);
                return res;
            }

            // After the erase, progress reports 10 to 20.
            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            // Programs 48 chunks of 128 bytes; chunk i covers bytes i*128 to i*128+127, so chunk
            // 47 starts at byte 6016. Each chunk adds 1, so progress runs from 20 to 68.
            for (var i = 0; i < 48; i++)
            {
                // A new buffer is allocated for every chunk, so no chunk passed to
                // ProgrammingFlashArea shares a buffer with another.
                var bytePreset = new byte[128];
                Array.Copy(preset, i * 128, bytePreset, 0, 128);
                response = await ProgrammingFlashArea(bytePreset);
                if (response.Result == KarbusProtocolManager.KARBUS_ERROR)
                {
                    var res = new ImportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                                              string.Empty, presetid);
                    OnPresetImportationCompleted(res);
                    return res;
                }

                operationProgress = operationProgressFinalize;
                operationProgressFinalize += 1;
                OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                         operationProgressFinalize));


            }
            // Adds 2, moving progress from 68 to 70 before validity is set.
            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 2;

            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            // Passes 1 as the validity value after all chunks are written.
            var resultSetValidity = await SetPresetValidity(presetid, 1);
            if (resultSetValidity.Result == KarbusProtocolManager.KARBUS_ERROR)
            {
                var res = new ImportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR,
                                                                          string.Empty, presetid);
                OnPresetImportationCompleted(res);
                return res;
            }
            // Progress after setting validity is 70 to 80.
            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            // The outcome of this check is not inspected, so it cannot turn the import into an
            // error.
            await CheckPresetValidity(presetid);


            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            // Like the check above, the name lookup's result does not affect the returned status.
            // Progress then reaches 90 to 100.
            await GetPresetName(presetid);
            operationProgress = operationProgressFinalize;
            operationProgressFinalize += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgress,
                                                                                     operationProgressFinalize));
            var result = new ImportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK,
                                                                          string.Empty, presetid);
            OnPresetImportationCompleted(result);
            // A final event moves from 100 back to 0, resetting progress listeners after the
            // completion event.
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(operationProgressFinalize, 0));
            return result;

        }

    }
}
