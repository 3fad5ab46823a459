/*
 * Shared base for the portable MKI models. It builds a device's UI entities and parameter set from
 * a default preset, either by querying a live unit or, in demo mode, by replaying the preset as
 * device events. Initialize chooses its path by link state: in demo it hands the preset to
 * ImportConfiguration, whose demo branch raises the parameter events. On a live link,
 * ImportConfiguration uploads the preset and then calls Initialize again to re-read the unit.
 * ExportConfiguration goes the other way, filling a default preset with the current DSP values,
 * delays, mode and the two factory configurations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Presets;
using MelviLix.Protocols.Zalsara;
using Core.Framework.Services;
using MelviLix.Audio.Components.ViewModels;
using Core.Framework.Services.Preset;
using Core.Framework.Utility;
using Core.Framework.Services.Device;

namespace MelviLix.Devices.RedLineV2
{
    public abstract class KMTMKIBaseModel : Brd28kFactoryPresettableBaseModel
    {
        /// <summary>
        /// Set the first time a live unit has no default preset, so the deprecated-firmware message
        /// box appears only once per instance even if Initialize runs again.
        /// </summary>
        private bool m_InitializationError = false;

        /// <summary>
        /// Family name that each derived model's constructor assigns to Family.
        /// </summary>
        internal static string ModelFamily = "Portable MKI";

        protected KMTMKIBaseModel()
        {

        }

        /// <summary>
        /// Declared async void, so callers cannot await it and learn of completion only through the
        /// events raised here or by the operations it starts.
        /// </summary>
        public override async void Initialize()
        {
            OnInitializing();
            // Any state other than Demo is treated as a live unit, including states that are
            // not yet fully connected.
            if (Status.State != DeviceLinkState.Demo)
            {
                // The live lookup passes the device itself, while the demo branch below looks up
                // by type.
                Brd28KConfigurablePresetInfo p = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(this);
                if (p != null)
                {
                    Action<UIEntityInfo> action = x => UIEntities.Add(x);
                    List<int> dspAAddresses = new List<int>();
                    List<int> dspBAddresses = new List<int>();

                    // Clearing first keeps a repeated Initialize, such as the one after a live
                    // import, from adding duplicate UI entities.
                    UIEntities.Clear();
                    p.Uis.ForEach(action);

                    p.GetDspAParameter().ToList().ForEach(x => dspAAddresses.Add(x.Id));
                    p.GetDspBParameter().ToList().ForEach(x => dspBAddresses.Add(x.Id));

                    // Addresses reach InitializeOperation in ascending order; for example, IDs 12,
                    // 3, 7 become 3, 7, 12.
                    dspAAddresses.Sort();
                    dspBAddresses.Sort();

                    // Skips the device reads while an initialization is already in progress,
                    // though the UI entities above are still rebuilt.
                    if (!IsInitializing)
                    {
                        // The reads run in sequence, each awaited before the next: parameter
                        // initialize for both DSPs, then the on-board factory preset headers, the
                        // mute threshold, and output configurations 0 and 1.
                        await InitializeOperation(dspAAddresses.ToArray(), dspBAddresses.ToArray());

                        await ReadOnBoardFactoryPresetsHeaderOperation();
                        await GetMuteTh();
                        await ReadOutputConfiguration(0);
                        await ReadOutputConfiguration(1);
                    }
                }
                else
                {
                    // With no default preset for a live unit, only one configuration UI entity is
                    // exposed and initialization is reported complete at once.
                    UIEntities.Clear();
                    UIEntities.Add(new UIEntityInfo("Configuration", 0x21));
                    OnInitializeCompleted();


                    if (!m_InitializationError)
                    {
                        m_InitializationError = true;

                        string msg = "The device {0} \n ID {1} \n SerialNumber {2} \n  firmware version {3} \n have deprecated firmware version please update it";
                        string message = string.Format(msg, Name, ID, SerialNumber, FirmVersion);

                        MessageBox.Show(message, "K-framework", MessageBoxButton.OK, MessageBoxImage.Hand);
                    }


                }
            }
            else
            {
                // Demo lookup goes by device type, because there is no unit to query.
                Brd28KConfigurablePresetInfo p = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(Type);
                if (p != null)
                {

                    UIEntities.Clear();

                    Action<UIEntityInfo> action = x => UIEntities.Add(x);

                    p.Uis.ForEach(action);

                    // With the link in Demo, ImportConfiguration takes its demo branch, which
                    // replays the preset values as device events and raises OnInitializeCompleted
                    // once.
                    ImportConfiguration(p);


                    // Queries the name and validity of preset slots 0 through 31, 32 slots in all.
                    for (int i = 0; i < 32; i++)
                    {
                        GetPresetName(i);
                        CheckPresetValidity(i);
                    }

                    GetLastPresetID();
                    // Demo factory configurations are the first two from the preset, and
                    // ExportConfiguration later reads them back by index.
                    FactoryConfigurations.Clear();
                    FactoryConfigurations.Add(p.Configurations[0]);
                    FactoryConfigurations.Add(p.Configurations[1]);
                    FirmVersion = p.FwVersion;

                    OnInitializeCompleted();
                }
                else
                {
                    m_Log.Warn("PELRITODevice Default preset not found {0}", this);
                }

            }
        }




        /// <summary>
        /// Declared async void like Initialize; p1 is null when presetInfo is not a
        /// Brd28KConfigurablePresetInfo.
        /// </summary>
        public override async void ImportConfiguration(IPresetInfo presetInfo)
        {
            Brd28KConfigurablePresetInfo p1 = presetInfo as Brd28KConfigurablePresetInfo;
            // Offline and Demo are excluded here; Offline falls through both branches and
            // nothing happens.
            if (Status.State != DeviceLinkState.Offline && Status.State != DeviceLinkState.Demo)
            {
                byte[] data = DevicePresetMarshaller.FromPresetInfoToBinary(p1);

                // Uploads the marshalled preset and, once that is done, calls Initialize to
                // rebuild the UI entities and re-read the unit.
                await ImportAndLoadPreset(38, data);
                Initialize();
            }
            else if (Status.State == DeviceLinkState.Demo)
            {
                List<int> dspAAddresses = new List<int>();
                List<int> dspBAddresses = new List<int>();


                p1.GetDspAParameter().ToList().ForEach(param =>
                   {
                       dspAAddresses.Add(param.Id);
                       // For each DSP A parameter the info event is raised before its value event,
                       // using DSP index 0; the DSP B loop below uses index 1.
                       OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 0, param.Id, param.Type, param.SubType));
                       OnGetParamValueCompleted(new ParamValueEventArgs(0, 0, param.Id, param.Value));
                   });

                p1.GetDspBParameter().ToList().ForEach(param =>
                {
                    dspBAddresses.Add(param.Id);
                    OnGetParamInfoCompleted(new GetParamInfoEventArgs(0, 1, param.Id, param.Type, param.SubType));
                    OnGetParamValueCompleted(new ParamValueEventArgs(0, 1, param.Id, param.Value));
                });


                dspBAddresses.Sort();
                dspAAddresses.Sort();

                // Mode and delays are sent only when they differ from the current values, and the
                // delays are cast to ushort for SetV1000Delay.
                if (V1KMode != p1.V1000Info.Mode)
                    SetV1000Mode(p1.V1000Info.Mode);
                if(DelayA != p1.V1000Info.Delay || DelayB != p1.V1000Info.Delay2)
                    SetV1000Delay((ushort)p1.V1000Info.Delay,(ushort)p1.V1000Info.Delay2);

                // Reports success together with the sorted address lists of both DSPs, after every
                // parameter event has been raised.
                OnImportConfigurationCompleted(new ImportConfigurationCompletedEventArgs(KarbusProtocolManager.KARBUS_OK,
                                            dspAAddresses, dspBAddresses));


                // IsInitialized is set before OnInitializeCompleted, so listeners already see the
                // device as initialized.
                IsInitialized = true;
                OnInitializeCompleted();
            }

        }




        public override async Task<IPresetInfo> ExportConfiguration()
        {
            // The default preset for this device serves as the template; its metadata and
            // parameter values are overwritten below.
            Brd28KConfigurablePresetInfo presetInfo = PresetProvider.GetDefaultPreset<Brd28KConfigurablePresetInfo>(this);
            presetInfo.Date = DateTime.Now;
            presetInfo.DeviceType = Type;
            presetInfo.FwVersion = FirmVersion;


            foreach (var p0 in presetInfo.DspA)
            {

                foreach (var p in p0.Value)
                {

                    foreach (var p1 in p.Value)
                    {
                        // Each preset parameter takes its type, subtype and value from the DSP A
                        // view model with the same Id, reading the value through a
                        // ParameterViewModel<float> cast.
                        p1.SubType = DspA.Parameters[p1.Id].SubType;
                        p1.Type = DspA.Parameters[p1.Id].Type;
                        p1.Value = ((ParameterViewModel<float>)DspA.Parameters[p1.Id]).Value;
                    }
                }
            }

            foreach (var p0 in presetInfo.DspB)
            {

                foreach (var p in p0.Value)
                {
                    foreach (var p1 in p.Value)
                    {
                        // Same copy as above, from the DSP B view models.
                        p1.SubType = DspB.Parameters[p1.Id].SubType;
                        p1.Type = DspB.Parameters[p1.Id].Type;
                        p1.Value = ((ParameterViewModel<float>)DspB.Parameters[p1.Id]).Value;
                    }
                }
            }


            // Needs two factory configurations, which the demo initialize and the two output
            // reads provide.
            presetInfo.Configurations[0] = FactoryConfigurations[0];
            presetInfo.Configurations[1] = FactoryConfigurations[1];

            // The V1000 delays, mode and FX preset come from the current device state.
            presetInfo.V1000Info.Delay = DelayA;
            presetInfo.V1000Info.Delay2 = DelayB;
            presetInfo.V1000Info.Mode = V1KMode;
            presetInfo.V1000Info.Preset = FxPreset;


            return presetInfo;
        }
    }
}
