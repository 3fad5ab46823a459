/*
 * Brings a BRD28K device model from connected to ready by reading its state step by step over the
 * Karbus protocol. For every address in the DSP A list and then the DSP B list, it requests the
 * parameter info and then the parameter value. It then reads the name and validity of 32 presets,
 * the last preset ID, and the V1000 mode and delay. All requests run one after another, and
 * progress is reported after each step. Any non-OK reply in the parameter or preset loops stops
 * the run with an error result. Otherwise the collected data is packed into initialization
 * parameters and handed to the completion event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Devices.BRD28K.Audio.Components;
using MelviLix.Protocols.Zalsara;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Audio.Components.Models;

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        private async Task<KarbusEventArgs> Initialize(int[] dspAAddress, int[] dspBAddress)
        {
            #region Init Parameter Values & UI Out Level Params
            
            // IsInitialized is cleared here, so every failure return below leaves it false; each
            // failure branch clears IsInitializing itself before returning.
            IsInitializing = true;
            IsInitialized = false;
            double runningProgress = 0d;
            double nextProgressStep = 0d;

            m_Log.Info("Initialization Start");
            m_Log.Debug("DSPA paramater count {0}", dspAAddress.Count());
            m_Log.Debug("DSPB paramater count {0}", dspBAddress.Count());

            var sw = new Stopwatch();
            sw.Start();

            // The link is marked online and the device is set to synchronizing before any request
            // is sent.
            ChangeStatus(DeviceLinkState.Online);
            ChangeStatus(DeviceState.Synchronize);

            OnInitializationProgressChanged(runningProgress, 0.1);



            // DSP A gets 45 progress units split evenly across its addresses; for example, 90
            // addresses give 0.5 per address. An empty array yields an infinite float here, but
            // then the loop never runs, so the value is unused.
            nextProgressStep = ((45f/*%*/)/dspAAddress.Count() );

            for (int i = 0; i < dspAAddress.Count(); i++)
            {
                var addr = dspAAddress[i]; 

                // request parameter info
                var resInfo  = await GetParameterInfo(DspA.Id, addr);


                // The first non-OK reply aborts the whole initialization and skips the remaining
                // addresses. Progress is reset with (0, 0), the link is set to Error, the state to
                // None, and KARBUS_ERROR is returned with an empty Guid. The same branch is
                // repeated after every request in the loops below.
                if (resInfo.Result != KarbusProtocolManager.KARBUS_OK)
                {

                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);
                    
                }

                // For each address, the value is requested only after its info request has
                // succeeded.
                var res2 = await this.GetParameter(DspA.Id, addr);

                if (res2.Result != KarbusProtocolManager.KARBUS_OK)
                {

                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);
                }

                // Arguments are evaluated left to right, so the first one is the total before the
                // step and the second the total after it. With a step of 0.5 from 10, this reports
                // (10, 10.5).
                OnInitializationProgressChanged(runningProgress, runningProgress+= nextProgressStep);

                m_Log.Debug("DSPA paramater {0}/{1}",i,dspAAddress.Count());


            }

            // DSP B gets its own 45 units, continuing from where DSP A left the running total, so
            // both loops together reach about 90.
            nextProgressStep = ((45f/*%*/) / dspBAddress.Count());

            for (int i = 0; i < dspBAddress.Count(); i++)
            {
                var addr = dspBAddress[i];


                // request parameter info
                var resInfo = await GetParameterInfo(DspB.Id, addr);


                if (resInfo.Result != KarbusProtocolManager.KARBUS_OK)
                {

                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);

                }

                var res2 = await this.GetParameter(DspB.Id, addr);

                if (res2.Result != KarbusProtocolManager.KARBUS_OK)
                {

                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);
                }

                OnInitializationProgressChanged(runningProgress, runningProgress+=nextProgressStep);
                m_Log.Debug("DSPB paramater {0}/{1}", i, dspBAddress.Count());


            }

            #endregion

            #region Read Preset Names
            // 32 presets at 0.15625 each add exactly 5, bringing the running total to about 95.
            nextProgressStep = 0.15625;
            m_Log.Debug("Loading Presets");
            var presetList = new List<SigmaPresetModel>();
            for (int i = 0; i < 32; i++)
            {
                var presetNameResult = await GetPresetName(i);

                if (presetNameResult.Result != KarbusProtocolManager.KARBUS_OK)
                {
                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);
                }
                var checkpresetresult = await CheckPresetValidity(i);

                if (checkpresetresult.Result != KarbusProtocolManager.KARBUS_OK)
                {
                    OnInitializationProgressChanged(0, 0);
                    ChangeStatus(DeviceLinkState.Error);
                    ChangeStatus(DeviceState.None);
                    IsInitializing = false;
                    return new KarbusEventArgs(KarbusProtocolManager.KARBUS_ERROR, Guid.Empty);
                }
                var presetvalid = checkpresetresult.Validity;

                // The raw validity value from the check is cast to PresetValidity and stored
                // together with the preset's name and ID.
                presetList.Add(new SigmaPresetModel(presetNameResult.Name, presetNameResult.Id, (PresetValidity)presetvalid));

                OnInitializationProgressChanged(runningProgress, runningProgress += nextProgressStep);
            }
            // The returned ID is used below to pick the current preset out of the loaded list.
            var resLastPresId = await GetLastPresetID();
          
            	
            // From here on, progress is reported with fixed values instead of the running total.
            OnInitializationProgressChanged(0, 96);
            var mode = await GetV1000Mode();
            var delay = await GetV1000Delay();
        
            OnInitializationProgressChanged(90, 100);
            // FirstOrDefault passes null as the current preset when no loaded preset has the last
            // preset ID.
            var initParameters = new Brd28KInitializationParamters(presetList, (V1000Mode)mode.Mode,
                presetList.FirstOrDefault(_ => _.ID == resLastPresId.PresetId),delay.Delay,delay.Delay1);

            // Completion is raised before the state becomes Ready and before IsInitialized is set.
            OnInitializeCompleted(new InitializationArgs<IInitializationParameters>(initParameters));
            ChangeStatus(DeviceState.Ready);
            OnInitializationProgressChanged(100, 0);
            sw.Stop();
            var duration = sw.Elapsed;

            m_Log.Debug("Initialization Completed in {0} sec", duration.TotalSeconds);
            IsInitializing = false;
            // Only this success path sets IsInitialized to true.
            IsInitialized = true;
            return new KarbusEventArgs(KarbusProtocolManager.KARBUS_OK, Guid.Empty);
        }
        #endregion
    }
}
