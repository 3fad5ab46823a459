/*
 * Moves the state of a PELRITO unit between live hardware or demo mode and a Brd28KPresetInfo.
 * Export takes the default preset's layout and fills it with the current DSP A and DSP B parameter
 * values, the two delays, the effect mode and the effect preset. Import on a connected unit sends
 * the preset as one binary image and then reruns Initialize. In demo mode, import instead replays
 * each parameter through the same info and value events a device read would raise. Initialize
 * picks a path by link state, and in demo mode it loads the default preset through
 * ImportConfiguration.
 */
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Device;
using Core.Framework.Services.Preset;
using Core.Framework.Services.UI;
using Core.Framework.Utility;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Protocols.Zalsara;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace MelviLix.Devices.RedLineV2
{
    /// <summary>
    /// Shared base for the PELRITO models: moves a Brd28KPresetInfo between the live unit or demo state
    /// and preset files, covering DSP A, DSP B, the two delays, the effect mode and the effect
    /// preset.
    /// </summary>
    public abstract class PELRITOBaseModel : BRD28KBaseModel
    {
        #region Private fields

        /// <summary>
        /// Set the first time a connected unit has no default preset, so the deprecated-firmware
        /// message box appears at most once per instance.
        /// </summary>
        private bool m_InitializationError;

        #endregion

        #region public override methods

        /// <summary>
        /// Gets the current preset.
        /// </summary>
        /// <returns></returns>
        public override async Task<IPresetInfo> ExportConfiguration()
        {
            IPresetInfo presetInfo = null;
            if (FirmVersion <= new Version(1, 74547))
            {
                presetInfo = ExportConfigurationV1();
            }
            else
            {
                presetInfo = ExportConfigurationV1();
            }

            return presetInfo;
        }

        private Brd28KPresetInfo ExportConfigurationV1()
        {
            // The default preset supplies the DSP block, channel and parameter layout, and its
            // values are then overwritten with the live ones, so the export covers exactly the
            // parameter Ids listed in that default.
            var brdPresetInfo = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(this);

            brdPresetInfo.Date = DateTime.Now;
            brdPresetInfo.DeviceType = Type;
            brdPresetInfo.FwVersion = FirmVersion;
            foreach (var dsp in brdPresetInfo.DspA)
            {
                foreach (var channel in dsp.Value)
                {
                    foreach (var param in channel.Value)
                    {
                        param.SubType = DspA.Parameters[param.Id].SubType;
                        param.Type = DspA.Parameters[param.Id].Type;
                        // The explicit cast throws InvalidCastException if the parameter view
                        // model for this Id is not a ParameterViewModel<float>.
                        param.Value = ((ParameterViewModel<float>)DspA.Parameters[param.Id]).Value;
                    }
                }
            }
            foreach (var dsp in brdPresetInfo.DspB)
            {
                foreach (var channel in dsp.Value)
                {
                    foreach (var param in channel.Value)
                    {
                        param.SubType = DspB.Parameters[param.Id].SubType;
                        param.Type = DspB.Parameters[param.Id].Type;
                        param.Value = ((ParameterViewModel<float>)DspB.Parameters[param.Id]).Value;
                    }
                }
            }
            // The two delays, the effect mode and the effect preset are taken from the model's
            // current properties.
            brdPresetInfo.V1000Info.Delay = DelayA;
            brdPresetInfo.V1000Info.Delay2 = DelayB;
            brdPresetInfo.V1000Info.Mode = V1KMode;
            brdPresetInfo.V1000Info.Preset = FxPreset;

            return brdPresetInfo;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary> 
        public override async void Initialize()
        {
            // OnInitializing runs first on every path, including the ones that end in an error
            // message or a log warning.
            OnInitializing();

            if (Status.State != DeviceLinkState.Demo)
            {
                // A connected unit with no matching default preset is treated as having deprecated
                // firmware: the else branch below shows only a Configuration entry and reports the
                // error.
                var brd28KPresetInfo = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(this);

                if (brd28KPresetInfo != null)
                {
                    UIEntities.Clear();
                    brd28KPresetInfo.Uis.ForEach(x => UIEntities.Add(x));

                    List<int> dspAAddresses = new List<int>();
                    List<int> dspBAddresses = new List<int>();


                    // Flattens every parameter Id of DSP A and DSP B, in preset order, into the
                    // address lists that InitializeOperation reads from the unit; for example, a
                    // block with two channels of three parameters each adds six Ids.
                    brd28KPresetInfo.DspA.ForEach(cIn => cIn.ForEach(channel => channel.ForEach(param => dspAAddresses.Add(param.Id))));
                    brd28KPresetInfo.DspB.ForEach(cIn => cIn.ForEach(channel => channel.ForEach(param => dspBAddresses.Add(param.Id))));


                    if (!IsInitializing)
                        await InitializeOperation(dspAAddresses.ToArray(), dspBAddresses.ToArray());
                }
                else
                {
                    UIEntities.Clear();
                    UIEntities.Add(new UIEntityInfo("Configuration", 13, false));

                    OnInitializeCompleted();

                    if (!m_InitializationError)
                    {
                        m_InitializationError = true;
                        var error = string.Format(
                            "The device {0} \n ID {1} \n SerialNumber {2} \n  firmware version {3} \n have deprecated firmware version please update it",
                            Name, ID, SerialNumber, FirmVersion);

                        MessageBox.Show(error, "K-framework", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else
            {
                // Demo mode looks up the default by device type rather than by this instance, the
                // same lookup the PELRITO18Model constructor uses.
                var presetInfo = PresetProvider.GetDefaultPreset<Brd28KPresetInfo>(Type);

                if (presetInfo != null)
                {
                    UIEntities.Clear();
                    presetInfo.Uis.ForEach(x => UIEntities.Add(x));
                    // The V1 import worker is async void, so this call returns as soon as the
                    // worker reaches its first await, and the loop below can run while the V1000
                    // mode and delay are still being set.
                    ImportConfiguration(presetInfo);
                    for (int i = 0; i < 32; i++)
                    {
                        GetPresetName(i);
                        CheckPresetValidity(i);
                    }
                    GetLastPresetID();
                    // FirmVersion is assigned only after the import, so the import's version gate
                    // uses the version already held; for PELRITO18Model, that is the version its
                    // constructor took from the same default preset.
                    FirmVersion = presetInfo.FwVersion;
                    OnInitializeCompleted();
                }
                else
                {
                    // Demo mode cannot run without a default preset; this method is async void, so
                    // the miss is logged rather than thrown.
                    m_Log.Warn("PELRITODevice Default preset not found {0}", this);
                }
            }
        }

        /// <summary>
        /// Imports a preset configuration to the device.
        /// </summary>
        /// <param name="presetInfo">Info.</param>
        public override void ImportConfiguration(IPresetInfo presetInfo)
        {
            // Presets are applied only at or below version 1.74547; for a newer firmware this
            // method does nothing. The as cast turns a preset of any other type into null.
            if (FirmVersion <= new Version(1, 74547))
            {
                ImportConfigurationV1(presetInfo as Brd28KPresetInfo);
            }
        }
        #endregion


        #region private methods


        /// <summary>
        /// ImportConfiguration does not await this method, so callers cannot wait for it, and
        /// exceptions thrown after its first await do not reach them.
        /// </summary>
        private async void ImportConfigurationV1(Brd28KPresetInfo presetInfo)
        {
            var preset = presetInfo;

            // Every link state except Demo and Offline writes the preset to the unit as one
            // binary image and then starts initialization again.
            if (Status.State != DeviceLinkState.Demo && Status.State != DeviceLinkState.Offline)
            {
                Status.SubState = DeviceState.Busy;
                this.ChangeStatus(Status);


                List<Parameter> mergedDspAParameters = new List<Parameter>();
                List<Parameter> mergedDspBParameters = new List<Parameter>();

                List<int> dspAAddresses = new List<int>();
                List<int> dspBAddresses = new List<int>();
                foreach (KeyValuePair<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dsp in preset.DspA)
                {
                    foreach (KeyValuePair<Channel, List<Parameter>> channel in dsp.Value)
                    {
                        foreach (var param in channel.Value)
                        {
                            dspAAddresses.Add(param.Id);
                            mergedDspAParameters.Add(param);
                        }

                    }
                }

                var dspAParameters = mergedDspAParameters.OrderBy(x => x.Id).ToList();
                dspAAddresses.Sort();


                foreach (KeyValuePair<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dsp in preset.DspB)
                {
                    foreach (KeyValuePair<Channel, List<Parameter>> channel in dsp.Value)
                    {
                        foreach (var param in channel.Value)
                        {
                            dspBAddresses.Add(param.Id);
                            mergedDspBParameters.Add(param);
                        }

                    }
                }

                var dspBParameters = mergedDspBParameters.OrderBy(x => x.Id).ToList();
                dspBAddresses.Sort();



                // The marshaller turns the whole preset object into one byte image, which
                // ImportAndLoadPreset sends along with the value 38.
                byte[] binary1K1 = DevicePresetMarshaller.FromPresetInfoToBinary(presetInfo);
                ChangeStatus(DeviceState.Busy);

                await this.ImportAndLoadPreset(38, binary1K1);
                // Initialize runs again through its connected-state path to re-read the
                // just-loaded preset; being async void, it returns before that read finishes.
                Initialize();

            }
            else if (Status.State == DeviceLinkState.Demo)
            {
                // With no hardware in demo mode, each parameter is fed through the info and value
                // events a device read raises, with a second argument of 0 for DSP A and 1 for DSP
                // B. For example, Id 12 with value 0.5 in DSP B raises info (0, 1, 12, type,
                // subtype) and then value (0, 1, 12, 0.5).
                List<int> dspAAddresses = new List<int>();
                List<int> dspBAddresses = new List<int>();
                foreach (KeyValuePair<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dsp in preset.DspA)
                {
                    foreach (KeyValuePair<Channel, List<Parameter>> channel in dsp.Value)
                    {
                        foreach (var param in channel.Value)
                        {
                            dspAAddresses.Add(param.Id);
                            OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 0, param.Id, param.Type, param.SubType));
                            OnGetParamValueCompleted(new ParamValueEventArgs(0, 0, param.Id, param.Value));
                        }

                    }
                }
                // Sorting gives the completion event ascending Ids; for example, 7, 3, 5 becomes
                // 3, 5, 7.
                dspAAddresses.Sort();

                foreach (KeyValuePair<UIEntityInfo, Dictionary<Channel, List<Parameter>>> dsp in preset.DspB)
                {
                    foreach (KeyValuePair<Channel, List<Parameter>> channel in dsp.Value)
                    {
                        foreach (var param in channel.Value)
                        {
                            dspBAddresses.Add(param.Id);
                            OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 1, param.Id, param.Type, param.SubType));
                            OnGetParamValueCompleted(new ParamValueEventArgs(0, 1, param.Id, param.Value));
                        }

                    }
                }
                dspBAddresses.Sort();




                // Mode and delays are sent only when they differ from the model's current values,
                // so an unchanged preset makes no V1000 calls.
                if (V1KMode != preset.V1000Info.Mode)
                {
                    await SetV1000Mode(preset.V1000Info.Mode);
                }
                if (DelayA != preset.V1000Info.Delay ||
                    DelayB != preset.V1000Info.Delay2)
                {
                    await SetV1000Delay((ushort)preset.V1000Info.Delay, (ushort)preset.V1000Info.Delay2);
                }
                // The completion event reports success along with the sorted DSP A and DSP B
                // address lists.
                OnImportConfigurationCompleted(new ImportConfigurationCompletedEventArgs(KarbusProtocolManager.KARBUS_OK, dspAAddresses, dspBAddresses));

                // Demo mode marks itself initialized here, since its Initialize path never calls
                // InitializeOperation.
                IsInitialized = true;
                OnInitializeCompleted();
            }
        }


        #endregion
    }
}
