using Caliburn.Micro;
using Core.Framework.Services.Events;
using MelviLix.Protocols.Zalsara;
using System;
using System.Threading;
using System.Threading.Tasks;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K
{
    using MelviLix.Audio.Components.ViewModels;
    using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;

    using Core.Framework.Services.Preset;
    
    using Audio.Components.ViewModels;
    using Audio.Components;

    public abstract partial class BRD28KBaseModel : Core.Framework.DeviceBase, IHandle<ConnectionResponse>
    {
        #region DEVICE PROPERTIES

        /// <summary>
        /// Compare target ConfigurationInfo with device.
        /// </summary>
        /// <param name="presetInfo"></param>
        /// <returns></returns>
        public virtual bool CheckConfigurationValidity(IPresetInfo presetInfo)
        {
            // if whole object is changed, it means the information of device, and it is not authenticate
            if (presetInfo.FwVersion != this.FirmVersion || presetInfo.DeviceType != this.Type)
            {
                // A preset counts as valid only if both the firmware version and the device type
                // match this device.
                return false;
            }
            else
                return true;
        }
        #endregion

#if BRD28K_SECOND_COPY
        /// <summary>
        /// This runs one request on a worker thread. With no connection, or for a demo request, the
        /// device is never contacted: the given demo argument, or a new instance built with the
        /// parameterless constructor, is raised as the event and returned. TEventArg must therefore
        /// have a public parameterless constructor whenever demoParameter is null.
        /// </summary>
        protected async Task<TEventArg> StatusDependentCommandInvokerHelper<TEventArg>(ConnectionRequest request, Action<TEventArg> eventRaiser, TEventArg demoParameter = null) where TEventArg : EventArgs
        {
            return await Task.Run(() =>
            {
                if (Connected == false || request.IsDemo)
                {
                    if (demoParameter != null)
                        eventRaiser(demoParameter);
                    else
                    {
                        // Calls that pass no demo argument report default values in demo mode or
                        // while disconnected.
                        demoParameter = (TEventArg)Activator.CreateInstance(typeof(TEventArg));
                        eventRaiser(demoParameter);
                    }
                    return demoParameter;
                }

                try
                {
                    IsControlling = true;
                    // Only one request goes to the device at a time. The wait blocks until the
                    // previous request has called Set in its finally block.
                    _invokeMresStatusDependentCommands.WaitOne();

                    return request.Send(Connection);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Set runs even when Send throws, so a failed request does not leave later
                    // requests blocked.
                    _invokeMresStatusDependentCommands.Set();
                    Thread.Sleep(0);
                    // IsControlling is cleared only after the handle has been released for the
                    // next request.
                    IsControlling = false;
                }
            });
        }
#endif


        /// <summary>
        /// 장비 파라미터를 차례로 설정합니다.
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task<ParamValueEventArgs> SetParameter(int dspid, int paramid, float value)
        {
            return await DspSetParameterValue(dspid, paramid, value);
        }


        /// <summary>
        /// If the parameter is not a SigmaParameterViewModel, or the call fails synchronously, the
        /// catch ignores it. The returned task is not awaited, so later failures are not seen here.
        /// </summary>
        private void SetComplexParameter(IParameter parameter, float value)
        {
            try
            {
                var sigmaParameter = parameter as SigmaParameterViewModel;
                SetParameter(sigmaParameter.DspID, sigmaParameter.ParamId, value);
            }
            catch { }
        }


        /// <summary>
        /// 해당 파라미터의 값을 읽습니다.
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <returns></returns>
        public async Task<ParamValueEventArgs> GetParameter(int dspid, int paramid)
        {
            return await DspGetParameterValue(dspid, paramid);
        }

        /// <summary>
        /// 입력받은 파라미터의 종류를 읽어옵니다.
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <returns></returns>
        public async Task<GetParamInfoEventArgs> GetParameterInfo(int dspid, int paramid)
        {
            return await DspGetParameterInfo(dspid, paramid);
        }

        /// <summary>
        /// 입력받은 파라미터의 타입을 설정합니다.
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <returns></returns>
        public async Task<SetParamInfoEventArgs> SetParameterInfo(int dspid, int paramid, int type, int subtype)
        {
            return await DspSetParameterInfo(dspid, paramid, type, subtype);
        }

        /// <summary>
        /// Ptype 파라미터의 타입을 변경합니다.
        /// </summary>
        /// <param name="dspid"></param>
        /// <param name="paramid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public async Task<ParamValueEventArgs> ChangeFilterType(int dspid, int paramid, FilterType type)
        {
            return await EnableFilter(dspid, paramid, type);
        }

#if BRD28K_SECOND_COPY
        public async Task<PresetNameLoadedEventArgs> GetPresetName(int presetId)
        {
            var request = new ReadPresetNameRequest(presetId);
            var result = await this.StatusDependentCommandInvokerHelper(request, _onPresetNameLoaded, new PresetNameLoadedEventArgs(presetId));

            // CurrentPresetID is set even when the name read fails.
            CurrentPresetID = presetId;
            return result;
        }

        public async Task<PresetValidityCompletedEventArgs> CheckPresetValidity(int presetId)
        {
            var request = new CheckPresetValidityRequest(presetId);
            return await this.StatusDependentCommandInvokerHelper(request, _onPresetValidityCompleted);
        }
#endif

        /// <summary>
        /// 마지막으로 저장되었던 프리셋을 읽어옵니다.
        /// </summary>
        /// <returns></returns>
        public async Task<PresetLoadedSavedEventArgs> GetLastPresetID()
        {
            return await GetLastSelectedPreset();
        }

#if BRD28K_SECOND_COPY
        /// <summary>
        /// 장비 프리셋을 로드합니다.
        /// </summary>
        /// <returns></returns>
        public async Task<PresetLoadedSavedEventArgs> LoadPreset(int presetId)
        {
            var request = new ReadPresetRequest(presetId);
            var result = await this.StatusDependentCommandInvokerHelper(request, _onPresetLoadedSaved, new PresetLoadedSavedEventArgs(presetId, PresetLoadSavedType.Loaded, true));

            // The current preset only changes when the device confirms the load.
            if (result.Success)
                CurrentPresetID = result.PresetID;

            return result;
        }
#endif

        /// <summary>
        /// 장비 내부의 프리셋으로 저장합니다.
        /// </summary>
        /// <param name="presetid">지정한 프리셋 ID로 저장</param>
        /// <param name="presetName">프리셋 이름 지정</param>
        /// <returns></returns>
        public async Task<PresetLoadedSavedEventArgs> SavePreset(int presetid, string presetName)
        {
#if BRD28K_ABSENT_CALLS
            // presetName must not be null, because ToCharArray is called on it before any check.
            var request = new WritePresetRequest(presetid, presetName.ToCharArray());

            PresetIdAbleToWriteCompletedEventArgs idCheckResult = null;
            // The device is asked whether the ID can be written only when IDs are locked.
            // Otherwise idCheckResult stays null and the write goes ahead.
            if (IsPresetIDLocked)
            {
                var idCheckRequest = new IsAbleWriteId(presetid);
                idCheckResult = await this.StatusDependentCommandInvokerHelper(idCheckRequest, _onIsAbleWriteIdCompeleted);
            }

            if (idCheckResult == null || idCheckResult.AbleToWrite)
            {
                var result = await this.StatusDependentCommandInvokerHelper(request, _onPresetLoadedSaved, new PresetLoadedSavedEventArgs(presetid, PresetLoadSavedType.Saved, true));
                return result;
            }
            else
            {
                // A refused ID is reported as preset -1, with Unknown type and no success, and
                // nothing is written.
                return new PresetLoadedSavedEventArgs(-1, PresetLoadSavedType.Unknown, false);
            }
#else
            return await SaveCurrentPreset(presetid, presetName);
#endif
        }

#if BRD28K_SECOND_COPY
        public async Task<ImportPresetCompletedEventArgs> ImportPreset(int presetid, byte[] preset)
        {
            var request = new ImportPresetRequest(presetid, preset);
            return await this.StatusDependentCommandInvokerHelper(request, _onImportPresetCompleted);
        }


        public async Task<ExportPresetCompletedEventArgs> ExportPreset(int presetid, string filepath)
        {
            var request = new ExportPresetRequest(presetid, filepath);
            return await this.StatusDependentCommandInvokerHelper(request, _onExportPresetCompleted);
        }
#endif

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// 프리셋 영역을 초기화하고 다시 로드합니다.
        /// </summary>
        /// <param name="presetid"></param>
        /// <returns></returns>
        public async Task ErasePresetAndRealod(int presetid)
        {
            var request = new ErasePresetRequest(presetid);
            // The erase is awaited, so LoadPreset is queued only after it has completed.
            await this.StatusDependentCommandInvokerHelper(request, _onPresetLoadedSaved);
            await LoadPreset(presetid);
        }
#endif

#if BRD28K_SECOND_COPY
        /// <summary>
        /// 프리셋 영역을 초기화합니다.
        /// </summary>
        /// <param name="presetid"></param>
        /// <returns></returns>
        public async Task<PresetLoadedSavedEventArgs> ErasePreset(int presetid)
        {
            var request = new ErasePresetRequest(presetid);
            var result = await this.StatusDependentCommandInvokerHelper(request, _onPresetLoadedSaved, new PresetLoadedSavedEventArgs(presetid, PresetLoadSavedType.Erased, true));
            return result;
        }

        /// <summary>
        /// V1000의 Interlock Mode를 불러옵니다.
        /// </summary>
        /// <returns></returns>
        public async Task<GetV1000ModeCompletedEventArgs> GetV1000Mode()
        {
            var request = new GetV1000ModeRequest();
            return await this.StatusDependentCommandInvokerHelper(request, _onGetV1000ModeCompleted);
        }

        public async Task<SetV1000ModeCompletedEventArgs> SetV1000Mode(V1000Mode mode)
        {
            var request = new SetV1000ModeRequest(mode);
            return await this.StatusDependentCommandInvokerHelper(request, _onSetV1000ModeCompleted);
        }
#endif

#if BRD28K_ABSENT_CALLS
        /// <summary>
        /// V1000 Interlock Mode일 때 실행할 프리셋 ID를 설정합니다.
        /// </summary>
        /// <param name="presetId"></param>
        /// <returns></returns>
        public async Task<PresetLoadedSavedEventArgs> SetV1000PresetId(int presetId)
        {
            var request = new SetV1000PresetRequest(presetId);
            // In demo mode the preset ID is reported back as saved successfully.
            var result = await this.StatusDependentCommandInvokerHelper(request, _onSetV1000PresetCompleted, new PresetLoadedSavedEventArgs(presetId, PresetLoadSavedType.Saved, true));
            return result;
        }
#endif

#if BRD28K_SECOND_COPY
        /// <summary>
        /// V1000 Interlock Mode일 때 실행을 지연시킬 시간을 설정합니다.
        /// </summary>
        /// <param name="delayA"></param>
        /// <param name="delayB"></param>
        /// <returns></returns>
        public async Task<SetParameterCompletedEventArgs> SetV1000Delay(int delayA, int delayB)
        {
            var request = new SetV1000DelayTimeRequest(delayA, delayB);
            return await this.StatusDependentCommandInvokerHelper(request, _onSetParameterCompleted);
        }

        public async Task<GetV1000DelayCompletedEventArgs> GetV1000Delay()
        {
            var request = new GetV1000DelayTimeRequest();
            return await this.StatusDependentCommandInvokerHelper(request, _onGetV1000DelayCompleted);
        }
#endif

#if BRD28K_ABSENT_CALLS
        public async Task<PresetLoadedSavedEventArgs> GetV1000PresetId()
        {
            var request = new GetV1000PresetIdRequest();
            var result = await this.StatusDependentCommandInvokerHelper(request, _onGetV1000PresetCompleted, new PresetLoadedSavedEventArgs(0, PresetLoadSavedType.Loaded, true));
            return result;
        }

        /// <summary>
        /// 마지막 작업 이후 장비 값에 변경이 있는지 확인
        /// </summary>
        /// <returns></returns>
        public async Task<GetAnythingChangedEvetArgs> GetAnythingChanged()
        {
            var request = new GetAnythingChangedRequest();
            // The helper already returns GetAnythingChangedEvetArgs, so the cast does not change
            // the result.
            return await this.StatusDependentCommandInvokerHelper(request, _onGetAnythingChangedCompleted) as GetAnythingChangedEvetArgs;
        }
#endif

        /// <summary>
        /// Sets the name of the device.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public async Task<SetParameterCompletedEventArgs> SetDeviceName(string name)
        {
            return await SetDeviceNameAsync(name);
        }

        /// <summary>
        /// 펌웨어 업데이트를 지원.
        /// </summary>
        /// <param name="filename">Bin 파일 전체 경로</param>
        public async void SystemFirmwareUpdate(string filename)
        {
#if BRD28K_ABSENT_CALLS
            // 펌웨어 다운로드 할 HEX 파일을 BIN 포맷으로 변경
            var binfile = FlashUpdateHelper.MakeFlashBinData(filename);

            // If there is no binary data, the method returns before the progress bar is shown, so
            // nothing has to be hidden.
            if (binfile == null)
                return;

            // Passing -1 shows the progress bar and 101 hides it, so the values in between are
            // read as a percentage.
            UpdateProgress(-1);//Show Progress Bar

            // Area 0 is selected once before the loop. Each area is erased before its blocks are
            // programmed.
            await SelectFlashArea(0);

            // 파일 전송
            int area = -1;
            double ratio = 0;
            while (areas.Length > (area + 1))
            {
                
                // The area index is incremented before the ratio is taken, so the first area
                // reports 0 of areas.Length. With 4 areas the erase step reports 0, 12, 25 and 37,
                // and writing that area reports 50 plus twice that.
                ratio = ((double)(++area) / (double)areas.Length);
                UpdateProgress((int)(ratio * 50));
                await EraseFlashArea(area);

                var startAdress = area * EraseBlockSize;
                // Each erase block is written as 256 programming blocks, so binfile must hold at
                // least areas.Length * EraseBlockSize bytes. If it is shorter, Array.Copy throws,
                // and because this method is async void the exception cannot be awaited by the
                // caller.
                for (int segmentCount = 0; segmentCount < 256; segmentCount++)
                {
                    var writeBlock = new byte[ProgrammingBlockSize];
                    // The source offset is the erase block start plus the segment offset. With
                    // segmentCount 3 it is area * EraseBlockSize + 3 * ProgrammingBlockSize.
                    Array.Copy(binfile, startAdress + (segmentCount * ProgrammingBlockSize), writeBlock, 0, ProgrammingBlockSize);

                    await ProgrammingFlashArea(writeBlock);

                    // Progress stays the same for all 256 writes of one area. It only moves when
                    // the next area starts.
                    int progress = 50 + (int)(ratio * 50);
                    UpdateProgress(progress);
                    
                }
                
            }

            UpdateProgress(101); // hide progress bar..
#else
            await UpdateFirmwarePackage(filename);
#endif
        }

        public async Task<SetParameterCompletedEventArgs> SetLcdOn(int store)
        {
            return await LcdOnCmd(store);
        }

        public async Task<SetParameterCompletedEventArgs> SetLcdOff(int store)
        {
            return await LcdOffCmd(store);
        }

        public async Task<SetParameterCompletedEventArgs> SetLcdAutoOff(bool enable)
        {
            return await LcdAutoPowerOffCmd(enable);
        }

        public async Task<AdcReadCompletedEventArgs> ReadAdc(int channel)
        {
            return await AdcReadCmd(channel);
        }

#if BRD28K_SECOND_COPY
        protected async Task<NotNeedToBeProcessEventArgs> SelectFlashArea(int area)
        {
            var request = new FlashCommandRequest(area, true);
            // Flash commands that get no reply to process use a demo result of
            // NotNeedToBeProcessEventArgs(0).
            var result = await this.StatusDependentCommandInvokerHelper(request, _onNotNeedToBeProcess, new NotNeedToBeProcessEventArgs(0));

            return result;
        }
#endif

        protected async Task<NotNeedToBeProcessEventArgs> EraseFlashArea(int area)
        {
            return await FlashEraseArea(area);
        }

        protected async Task<NotNeedToBeProcessEventArgs> ProgrammingFlashArea(byte[] data)
        {
            return await FlashProgramArea(data);
        }

        protected async Task<ReadDataBlockEventArgs> DumpFlashArea()
        {
            return await FlashDump();
        }


#if BRD28K_SECOND_COPY
        private async Task<PresetValidityCompletedEventArgs> SetPresetValidity(int presetid, int validity)
        {
            var request = new SetPresetValidityRequest(presetid, validity);
            var result = await this.StatusDependentCommandInvokerHelper(request, _onPresetValidityCompleted);

            return result;
        }

        private async Task<ReadDataBlockEventArgs> EEPWriteBlock(ushort address, byte[] data, int size)
        {
            var request = new EEPWriteBlkRequest(address, data, size);
            var result = await this.StatusDependentCommandInvokerHelper(request, _onReadDataBlock);

            return result;
        }
#endif

        protected async Task<ReadDataBlockEventArgs> EEPWrite(ushort address, byte data)
        {
            return await EEPWriteBlock(address, data);
        }

        protected async Task<ReadDataBlockEventArgs> EEPReadBlk(ushort address, int len)
        {
            return await EEPReadBlock(address, len);
        }
    }
}
