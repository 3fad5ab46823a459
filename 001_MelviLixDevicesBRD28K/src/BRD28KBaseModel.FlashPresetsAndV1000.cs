/*
 * Adds flash-preset and V1000 operations to the BRD28K device model. Exporting a preset selects a
 * flash area, reads it in a fixed number of dump chunks while reporting progress, and raises a
 * completion event on success or failure. Erasing clears a preset's validity flag, then reads back
 * the preset's name and validity. The V1000 mode, V1000 delay and preset-load calls each pass a
 * KarbusRequestFactory request, a completion handler and a prebuilt OK event-args object to
 * StatusDependentCommandInvokerHelper.
 */
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        #region -- Flash Area operations --
        //work_flash_area
        public async Task<ExportPresetCompletedEventArgs> ExportPreset(int presetid, string filepath)
        {
            // Collects the dumped bytes in order; even error results carry whatever has been
            // gathered so far.
            List<byte> ret = new List<byte>();

            int iPre = 0;
            int iNext = 0;
            ChangeStatus(DeviceState.Busy);
            NotNeedToBeProcessEventArgs ret1 = null;
            // The flash area number is 80 plus the preset id, so preset 3 selects area 83.
            ret1 = await SelectFlashArea(80 + presetid);

            // On a failed select or dump, completion is raised with the bytes gathered so far, the
            // status goes back to Ready and the method returns at once.
            if (ret1.Result == KarbusProtocolManager.KARBUS_ERROR)
            {
                var args = new ExportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR, ret, filepath);
                this.OnPresetExportationCompleted(args);
                ChangeStatus(DeviceState.Ready);
                return args;
            }

            // Progress is reported as (previous, next) pairs. The select step moves from 0 to 10,
            // each dump adds 1, and the end jumps to 100.
            iPre = iNext;
            iNext += 10;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(iPre, iNext));

            // Runs exactly 48 dumps, so a full export ends its loop at progress 58 before the jump
            // to 100.
            for (int i = 0; i < 48; i++)
            {
                var ret2 = await DumpFlashArea();

                if (ret2.Result == KarbusProtocolManager.KARBUS_ERROR)
                {
                    var args = new ExportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_ERROR, ret, filepath);
                    this.OnPresetExportationCompleted(args);
                    ChangeStatus(DeviceState.Ready);
                    return args;
                }

                iPre = iNext;
                iNext++;
                OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(iPre, iNext));

                // Data is appended only after the error check, so a failed dump adds nothing.
                ret.AddRange(ret2.Data.ToArray());
            }

            // Progress goes to 100 before the completion event, then from 100 back to 0
            // afterwards, and only then does the status return to Ready.
            iPre = iNext;
            iNext = 100;
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(iPre, iNext));
            var args2 = new ExportPresetCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, ret, filepath);
            this.OnPresetExportationCompleted(args2);
            OnPresetOperationProgressChanged(new RoutedPropertyChangedEventArgs<int>(iNext, 0));
            ChangeStatus(DeviceState.Ready);
            return args2;

        }

        //Erase_working_preset
        public async Task EraseWorkingPreset(int presetid)
        {
            // The erase, name read and validity check run in that order, and their results are
            // discarded.
            var erased = await ErasePreset(presetid);
            var ret2 = await GetPresetName(presetid);
            var valid = await CheckPresetValidity(presetid);
        }

        public async Task<PresetLoadedSavedEventArgs> ErasePreset(int presetid)
        {
            // Erasing only sets the preset's validity to 0. The result of that call becomes the
            // result of the erase event.
            var valid = await SetPresetValidity(presetid, 0);
            PresetLoadedSavedEventArgs args;
            args = new PresetLoadedSavedEventArgs(valid.Result, presetid);
            OnErasePresetCompleted(args);
            return args;
        }

        public async Task<GetV1000ModeCompletedEventArgs> GetV1000Mode()
        {
            return await StatusDependentCommandInvokerHelper<GetV1000ModeCompletedEventArgs>(
                KarbusRequestFactory.V1000GetMode(ID)
                , this.OnGetV1000ModeCompleted
                , new GetV1000ModeCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 1));
        }

        public async Task<SetV1000ModeCompletedEventArgs> SetV1000Mode(V1000Mode mode)
        {
            return await StatusDependentCommandInvokerHelper<SetV1000ModeCompletedEventArgs>(
                KarbusRequestFactory.V1000SetMode(ID, (int)mode)
                , this.OnSetV1000ModeCompleted
                , new SetV1000ModeCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 1));
        }

        //load_preset
        public async Task<PresetLoadedSavedEventArgs> LoadPreset(int presetId)
        {
            return await StatusDependentCommandInvokerHelper<PresetLoadedSavedEventArgs>(
                  KarbusRequestFactory.MicroLoadPreset(ID, presetId)
                  , this.OnPresetLoaded
                  , new PresetLoadedSavedEventArgs(KarbusProtocolManager.KARBUS_OK, presetId));
        }
        #endregion

        #region -- V1000_Delay --
        /// <summary>
        /// Both delays go out in a single request, and the completion args carry only a status
        /// code.
        /// </summary>
        public async Task<SetParameterCompletedEventArgs> SetV1000Delay(int delayA, int delayB)
        {
            return await StatusDependentCommandInvokerHelper<SetParameterCompletedEventArgs>(
                KarbusRequestFactory.V1000SetDelay(ID, delayA, delayB)
                , this.OnSetV1000DelayCompleted, new SetParameterCompletedEventArgs(
                    KarbusProtocolManager.KARBUS_OK));
        }

        public async Task<GetV1000DelayCompletedEventArgs> GetV1000Delay()
        {
            return await StatusDependentCommandInvokerHelper<GetV1000DelayCompletedEventArgs>(KarbusRequestFactory.V1000GetDelay(ID)
                , this.OnGetV1000DelayCompleted
                , new GetV1000DelayCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, 0, 0)
                );
        }
        #endregion
    }
}
