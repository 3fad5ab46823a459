/*
 * Turns completion notices from the device protocol layer into the public events of this board
 * model, and keeps the model's cached state in step with them. Most handlers cast the incoming
 * EventArgs to the type they expect and may update cached DSP parameters, firmware versions or
 * mode; each then hands the result to OnRaisingEvent, which calls the subscribers. DspA and DspB
 * are built in the constructor and chosen by DspID, so the parameter handlers read and write one
 * parameter cache per DSP. Discovery replies arrive through the aggregator handler, are filtered
 * by board ID and fill the firmware versions and serial number. The ChangeStatus overloads publish
 * status changes through OnStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;
using Core.Framework;
using Core.Framework.Services;
using Core.Framework.Services.Connection;
using Core.Framework.Services.Device;
using Core.Framework.Services.Events;
using MelviLix.Audio.Components;
#region Karbus
using MelviLix.Protocols.Zalsara;
#endregion

namespace MelviLix.Devices.BRD28K
{
    public abstract partial class BRD28KBaseModel : DeviceBase, IHandle<ConnectionResponse>
    {
        #region Karbus Events
        /// <summary>
        /// Occurs when Get mute threshold has completed
        /// </summary>
        public event EventHandler<GetValueCompleteddEventArgs<ushort>> GetMuteThresholdCompleted;
        /// <summary>
        /// Occurs when Set mute threshold has completed
        /// </summary>
        public event EventHandler<SetParameterCompletedEventArgs> SetMuteThresholdCompleted;
        #endregion  Karbus Events

        #region Protected Members
        /// <summary>
        /// Fires the event.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="e"></param>
        /// <param name="rasingEvent"></param>
        protected void OnRaisingEvent<T>(T e, EventHandler<T> rasingEvent) where T : EventArgs
        {
            // The delegate arrives as a parameter, so the null test and the call use the same
            // reference. With no subscribers nothing is raised.
            if (rasingEvent != null)
                rasingEvent(this, e);
        }
        /// <summary>
        /// Handles complete event for SetParamValue
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSetParamValueCompleted(EventArgs e)
        {
            // Because of the `as` cast, arguments of any other type are ignored and no event is
            // raised.
            var arg = e as ParamValueEventArgs;
            if (arg != null)
            {
                // DspID 0 selects DspA and any other ID selects DspB. The same rule is used by
                // every parameter handler below.
                SigmaDsp dsp = arg.DspID == 0 ? DspA : DspB;
                // Success here means exactly KARBUS_OK, while the Get and Info handlers only test
                // against KARBUS_ERROR. The cached parameter value is not changed by a successful
                // set.
                if (arg.Result != KarbusProtocolManager.KARBUS_OK)
                    arg = new ParamValueEventArgs(KarbusProtocolManager.KARBUS_ERROR, ((ParamValueEventArgs)e).DspID, ((ParamValueEventArgs)e).Id,
                                                  dsp.Parameters[((ParamValueEventArgs)e).Id].Value);
                // On failure the subscribers receive a new KARBUS_ERROR argument that carries the
                // cached value of the parameter, not the value that was requested.
                OnRaisingEvent(arg, SetParamValueCompleted);
            }
        }

        /// <summary>
        /// Handles complete event for GetParamValue
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetParamValueCompleted(EventArgs e)
        {
            ParamValueEventArgs arg = e as ParamValueEventArgs;
            if (arg != null)
            {
                SigmaDsp dsp = arg.DspID == 0 ? DspA : DspB;
                // Any result other than KARBUS_ERROR counts as success, and the value read from
                // the device is copied into the cached parameter before the event is raised.
                if (arg.Result != KarbusProtocolManager.KARBUS_ERROR)
                    dsp.Parameters[arg.Id].UpdateValue(arg.Value);
                else
                    arg = new ParamValueEventArgs(KarbusProtocolManager.KARBUS_ERROR, ((ParamValueEventArgs)e).DspID, ((ParamValueEventArgs)e).Id,
                                                  dsp.Parameters[((ParamValueEventArgs)e).Id].Value);

                // On error the raised argument is rebuilt from the cached parameter, so the
                // subscribers see the last known value.
                OnRaisingEvent(arg, GetParamValueCompleted);
            }
        }


        /// <summary>
        /// Handles complete event for GetParamInfo
        /// </summary>
        /// <param name="e"></param>
        protected virtual unsafe void OnGetParamInfoCompleted(EventArgs e)
        {
            GetParamInfoEventArgs arg = e as GetParamInfoEventArgs;
            if (arg != null)
            {
                SigmaDsp dsp =
                    arg.DspID == 0 ? DspA : DspB;
                if (arg.Result != KarbusProtocolManager.KARBUS_ERROR)
                {
                    // Both bounds start at 0 and are filled in through pointers by
                    // KASLIB_ConvToFloat, using 0xff and 0 as inputs together with the parameter's
                    // SubType. This is why the method is unsafe.
                    float maximum = 0;
                    float minimum = 0;
                    KASLIB_ConvToFloat(arg.SubType, 0xff, &maximum, 0xff);
                    KASLIB_ConvToFloat(arg.SubType, 0, &minimum, 0xff);
                    // For Type 65 the converted maximum is replaced by the fixed value 8, while
                    // the minimum is left as converted.
                    if (arg.Type == 65)
                        maximum = 8;
                    // Type, SubType and both bounds are written to the cached parameter together,
                    // so it always holds one consistent description.
                    dsp.Parameters[arg.Id].Type = arg.Type;
                    dsp.Parameters[arg.Id].SubType = arg.SubType;
                    dsp.Parameters[arg.Id].Maximum = maximum;
                    dsp.Parameters[arg.Id].Minimum = minimum;
                }
                else
                    arg = new GetParamInfoEventArgs(KarbusProtocolManager.KARBUS_ERROR, ((GetParamInfoEventArgs)e).DspID, ((GetParamInfoEventArgs)e).Id
                                                    , dsp.Parameters[((GetParamInfoEventArgs)e).Id].Type, dsp.Parameters[((GetParamInfoEventArgs)e).Id].SubType);
                OnRaisingEvent(arg, GetParamInfoCompleted);
            }
        }

        /// <summary>
        /// Handles complete event for SetParamInfo
        /// </summary>
        /// <param name="e"></param>
        protected virtual unsafe void OnSetParamInfoCompleted(EventArgs e)
        {
            SetParamInfoEventArgs arg = e as SetParamInfoEventArgs;
            if (arg != null)
            {
                SigmaDsp dsp =
                    arg.DspID == 0 ? DspA : DspB;
                // This follows the same steps as OnGetParamInfoCompleted, but without the Type 65
                // override of the maximum.
                if (arg.Result != KarbusProtocolManager.KARBUS_ERROR)
                {
                    float maximum = 0;
                    float minimum = 0;
                    KASLIB_ConvToFloat(arg.SubType, 0xff, &maximum, 0xff);
                    KASLIB_ConvToFloat(arg.SubType, 0, &minimum, 0xff);
                    dsp.Parameters[arg.Id].Type = arg.Type;
                    dsp.Parameters[arg.Id].SubType = arg.SubType;
                    dsp.Parameters[arg.Id].Maximum = maximum;
                    dsp.Parameters[arg.Id].Minimum = minimum;
                }
                else
                    arg = new SetParamInfoEventArgs(KarbusProtocolManager.KARBUS_ERROR, ((SetParamInfoEventArgs)e).DspID, ((SetParamInfoEventArgs)e).Id
                                                    , dsp.Parameters[((SetParamInfoEventArgs)e).Id].Type, dsp.Parameters[((SetParamInfoEventArgs)e).Id].SubType);
                OnRaisingEvent(arg, SetParamInfoCompleted);
            }
        }

        /// <summary>
        /// Handles FilterTypeChanged event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFilterTypeChanged(EventArgs e)
        {
            // This handler and the similar pass-through handlers below only cast and forward. When
            // the argument has a different type, `as` yields null and the subscribers receive a
            // null argument.
            var arg = e as FilterTypeChangedEventArgs;
            OnRaisingEvent(arg, FilterTypeChenged);
        }

        /// <summary>
        /// Handles OnPresetNameLoaded event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPresetNameLoaded(EventArgs e)
        {
            var arg = e as PresetNameLoadedEventArgs;
            OnRaisingEvent(arg, PresetNameLoaded);
        }

        /// <summary>
        /// Handles OnPresetLoaded event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPresetLoaded(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, PresetLoaded);
        }

        /// <summary>
        /// Handles OnPresetSaved event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPresetSaved(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, PresetSaved);
        }

        /// <summary>
        /// Handles OnGetLastPresetID event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetLastPresetID(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, GetLastPresetIdCompleted);
        }

        /// <summary>
        /// Handles OnGetAnythingChangedFlag event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetAnythingChangedFlag(EventArgs e)
        {
            var arg = e as GetAnythingChangedEvetArgs;
            OnRaisingEvent(arg, GetAnythingChangedCompleted);
        }

        /// <summary>
        /// Handles OnGetV1000ModeCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetV1000ModeCompleted(EventArgs e)
        {
            var arg = e as GetV1000ModeCompletedEventArgs;
            // arg is not null-checked here; a Mode of 1 means Delay and any other value means
            // Fx.
            V1KMode = arg.Mode == 1 ? V1000Mode.Delay : V1000Mode.Fx;
            // The cached mode is updated, and change notification raised, before the subscribers
            // receive the event.
            OnRaisingEvent(arg, GetV1000ModeCompleted);
        }

        /// <summary>
        /// Handles OnSetV1000ModeCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSetV1000ModeCompleted(EventArgs e)
        {
            var arg = e as SetV1000ModeCompletedEventArgs;
            OnRaisingEvent(arg, SetV1000ModeCompleted);
        }

        /// <summary>
        /// Handles complete event for Set Delay
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSetV1000DelayCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, SetV1000DelayCompleted);
        }


        /// <summary>
        /// Handles OnGetV1000DelayCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetV1000DelayCompleted(EventArgs e)
        {
            var arg = e as GetV1000DelayCompletedEventArgs;
            OnRaisingEvent(arg, GetV1000DelayCompleted);
        }

        /// <summary>
        /// Handles OnGetV1000PresetIdCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetV1000PresetIdCompleted(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, GetLastV1000PresetIdCompleted);
        }

        /// <summary>
        /// Handles OnSetV1000PresetCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSetV1000PresetCompleted(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, V1000PresetLoaded);
        }

        /// <summary>
        /// Handles OnImportConfigurationCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnImportConfigurationCompleted(EventArgs e)
        {
            var arg = e as ImportConfigurationCompletedEventArgs;
            // The event is raised first. Only afterwards is SubState set back to Ready and the
            // status change published.
            OnRaisingEvent(arg, fk);
            Status.SubState = DeviceState.Ready;
            ChangeStatus(Status);            
        }

        /// <summary>
        /// Handles OnInitializeCompleted
        /// </summary>
        protected virtual void OnInitializeCompleted()
        {
            // This overload passes null to the base completion handler, then clears IsBusy and
            // sets SubState to Ready before publishing the status.
            base.OnInitializeCompleted(null);
            DeviceStatus status = Status;
            status.IsBusy = false;
            status.SubState = DeviceState.Ready;
            ChangeStatus(status);
        }

        /// <summary>
        /// Handles OnInitializeCompleted
        /// </summary>
        protected override void OnInitializeCompleted(InitializationArgs<IInitializationParameters> arg)
        {
            // This override forwards the initialization arguments to the base class, then marks
            // the device not busy and Ready in the same way as the parameterless overload.
            base.OnInitializeCompleted(arg);
            var status = Status;
            status.IsBusy = false;
            status.SubState = DeviceState.Ready;
            ChangeStatus(status);
        }

        /// <summary>
        /// Send initialization completed event.
        /// </summary>
        /// <param name="status"></param>
        protected virtual void OnInitializeCompleted(DeviceStatus status)
        {
            // Unlike the other overloads, this one publishes the status given by the caller
            // unchanged, without touching IsBusy or SubState.
            base.OnInitializeCompleted(null);
            ChangeStatus(status);
        }

        /// <summary>
        /// Handles PresetExportationCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPresetExportationCompleted(EventArgs e)
        {
            var arg = e as ExportPresetCompletedEventArgs;
            OnRaisingEvent(arg, fl);
        }

        /// <summary>
        /// Handles PresetImportationCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPresetImportationCompleted(EventArgs e)
        {
            var arg = e as ImportPresetCompletedEventArgs;
            OnRaisingEvent(arg, fm);
        }


        /// <summary>
        /// Handles complete event for Get fw Version
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetFwVersionCompleted(EventArgs e)
        {
            var arg = e as GetFirmwareVersionCompletedEventArgs;
            // The cached MCU version is only replaced when the reply is not an error. Its setter
            // also refreshes FirmVersion.
            if (arg.Result != KarbusProtocolManager.KARBUS_ERROR)
                McuFirmwareVersion = arg.FwVersion;
            OnRaisingEvent(arg, fn);
        }

        /// <summary>
        /// Occurs when Set Lcd on has completed
        /// </summary>
        protected virtual void OnSetLcdOnCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, fp);
        }

        /// <summary>
        /// Occurs when Set Lcd off has completed
        /// </summary>
        protected virtual void OnSetLcdOffCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, fq);
        }

        /// <summary>
        /// Occurs when Set Lcd dim has completed
        /// </summary>
        protected virtual void OnSetLcdDimCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, fo);
        }

        /// <summary>
        /// Occurs when McuFwUpdate has completed
        /// </summary>
        protected virtual void OnMcuFwUpdateCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, fr);
        }


        /// <summary>
        /// Occurs when DspFwUpdateCompleted has completed
        /// </summary>
        protected virtual void OnDspFwUpdateCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, fs);
        }

        /// <summary>
        /// Occurs when OnResourceUpdateCompleted has completed
        /// </summary>
        protected virtual void OnResourceUpdateCompleted(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, ft);
        }

        /// <summary>
        /// Occurs when OnLoadCompressorCurveCompleted has completed
        /// </summary>
        protected virtual void OnLoadCompressorCurveCompleted(EventArgs e)
        {
            var arg = e as LoadCompressorCurveCompletedEventArgs;
            OnRaisingEvent(arg, fu);
        }

        /// <summary>
        /// Occurs when the device is initializing...
        /// </summary> 
        protected virtual void OnInitializing()
        {
            // This raises the event on fv directly instead of through OnRaisingEvent, with
            // EventArgs.Empty as its argument.
            if (fv != null)
                fv(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Handles ErasePresetCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnErasePresetCompleted(EventArgs e)
        {
            var arg = e as PresetLoadedSavedEventArgs;
            OnRaisingEvent(arg, fw);
        }

        /// <summary>
        /// Handles CheckPresetValidityCompleted event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCheckPresetValidityCompleted(EventArgs e)
        {
            var arg = e as PresetValidityCompletedEventArgs;
            OnRaisingEvent(arg, fx);
        }

        protected virtual void OnSetPresetValidityCompleted(EventArgs e)
        {
            var arg = e as PresetValidityCompletedEventArgs;
            OnRaisingEvent(arg, fy);
        }

        protected virtual void OnPresetOperationProgressChanged(System.Windows.RoutedPropertyChangedEventArgs<int> e)
        {
            OnRaisingEvent(e, ga);
        }

        protected virtual void OnFirmwareUpdateProgressChanged(System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            OnRaisingEvent(e, gb);
        }

        protected virtual void OnLcdReadCompleted(EventArgs e)
        {
            var arg = e as ReadDataBlockEventArgs;
            if (arg != null)
            {
                OnRaisingEvent(arg, gc);
            }
        }

        protected virtual void EEPReadBlockHelper(EventArgs e)
        {
            var arg = e as ReadDataBlockEventArgs;
            if (arg != null)
            {
                // Only two block addresses are handled. Reads from any other address are ignored.
                switch (arg.Address)
                {
                    case 0xC:
                        // The first data byte is taken as the preset index and forwarded as a
                        // PresetLoadedSavedEventArgs that keeps the read's result code.
                        var idx = arg.Data.ToArray()[0];
                        OnGetLastPresetID(new PresetLoadedSavedEventArgs(arg.Result, idx));
                        break;
                    case 0x4039:
                        var version = arg.Data.ToArray();
                        // The first two bytes become the major and minor parts of the DSP version.
                        // For example, the bytes {3, 7} give 3.7.
                        DspFirmwareVersion = new Version(version[0], version[1]);
                        break;
                }
            }
        }

        /// <summary>
        /// This does the same work as the non-generic overload but also returns the built argument.
        /// It returns null for every address other than 0xC.
        /// </summary>
        protected virtual TOut EEPReadBlockHelper<TOut>(EventArgs e) where TOut : EventArgs
        {
            var arg = e as ReadDataBlockEventArgs;
            TOut result = null;
            if (arg != null)
            {
                switch (arg.Address)
                {
                    case 0xC:
                        var idx = arg.Data.ToArray()[0];
                        // `as TOut` yields null when TOut cannot hold a
                        // PresetLoadedSavedEventArgs, and in that case null is both forwarded and
                        // returned.
                        result =
                            new PresetLoadedSavedEventArgs(arg.Result, idx)
                                as TOut;
                        OnGetLastPresetID(result);
                        break;
                    case 0x4039:
                        var version = arg.Data.ToArray();
                        DspFirmwareVersion = new Version(version[0], version[1]);
                        break;
                }
            }
            return result;
        }

        protected virtual void DiscoveryCompletedHelper(EventArgs e)
        {
            DiscoveryEventArgs arg =
                e as DiscoveryEventArgs;
            // Each setter call below already recomputes FirmVersion when both versions are set.
            // The explicit computation afterwards makes sure the final value is built from both
            // new versions.
            DspFirmwareVersion = arg.DspFirmwareVersion;
            McuFirmwareVersion = arg.McuFirmwareVersion;
            SerialNumber = arg.SerialNumber;
            // The MCU major becomes the major part. The minor part packs DSP major, MCU minor and
            // DSP minor into bits 16 and up, 8 to 15 and 0 to 7. For example, MCU 2.3 with DSP 1.4
            // gives (1<<16)|(3<<8)|4 = 66308, so FirmVersion is 2.66308.
            FirmVersion = new Version(McuFirmwareVersion.Major,
                                      ((DspFirmwareVersion.Major << 16) | (McuFirmwareVersion.Minor << 8) |
                                       DspFirmwareVersion.Minor));
        }

        protected virtual void EEPWriteBlockHelper(EventArgs e)
        {
        }

        /// <summary>
        /// Replies passed here are not processed further. When the argument has the expected type,
        /// its message is only written to the log as a warning.
        /// </summary>
        protected virtual void NotNeedToBeManaged(EventArgs e)
        {
            var arg = e as NotNeedToBeProcessEventArgs;
            if (arg != null)
                m_Log.Warn(arg.Message);
        }

        protected virtual void OnReadAdcCompleted(EventArgs e)
        {
            var arg = e as AdcReadCompletedEventArgs;
            OnRaisingEvent(arg, fz);
        }

        protected virtual void FlashDumpkHelper(EventArgs e)
        {
            var arg = e as ReadDataBlockEventArgs;
            if (arg != null)
            {

            }
        }

        /// <summary>
        /// Handles complete event for Get mute threshold
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnGetMuteThresholdCompleted(EventArgs e)
        {
            var arg = e as GetValueCompleteddEventArgs<ushort>;
            OnRaisingEvent(arg, GetMuteThresholdCompleted);
        }

        /// <summary>
        /// Handles complete event for Set mute threshold
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSetMuteThresholdCompleted(EventArgs e)
        {
            var arg = e as SetParameterCompletedEventArgs;
            OnRaisingEvent(arg, SetMuteThresholdCompleted);
        }
        #endregion Protected Members
        #region Properties
        public Version McuFirmwareVersion
        {
            get { return m_McuFirmwareVersion; }
            protected set
            {
                m_McuFirmwareVersion = value;
                // FirmVersion is only rebuilt once both versions are known, using the same packing
                // as DiscoveryCompletedHelper. Notification for FirmVersion is sent even when it
                // was not rebuilt.
                if (McuFirmwareVersion != null && DspFirmwareVersion != null)
                    FirmVersion =
                        new Version(McuFirmwareVersion.Major,
                                    ((DspFirmwareVersion.Major << 16) | (McuFirmwareVersion.Minor << 8) |
                                     DspFirmwareVersion.Minor));
                NotifyOfPropertyChange(() => McuFirmwareVersion);
                NotifyOfPropertyChange(() => FirmVersion);
            }
        }
        public Version DspFirmwareVersion
        {
            get { return m_DspFirmwareVersion; }
            protected set
            {
                m_DspFirmwareVersion = value;
                // This is the same rule as in the MCU setter, so whichever version arrives second
                // completes FirmVersion.
                if (McuFirmwareVersion != null && DspFirmwareVersion != null)
                    FirmVersion =
                        new Version(McuFirmwareVersion.Major,
                                    ((DspFirmwareVersion.Major << 16) | (McuFirmwareVersion.Minor << 8) |
                                     DspFirmwareVersion.Minor));
                NotifyOfPropertyChange(() => DspFirmwareVersion);
                NotifyOfPropertyChange(() => FirmVersion);
            }
        }
        public V1000Mode V1KMode
        {
            get { return m_V1KMode; }
            protected set
            {
                m_V1KMode = value;
                NotifyOfPropertyChange(() => V1KMode);
            }
        }
        /// <summary>
        /// These are assigned once in the constructor. The parameter handlers choose between them
        /// by DspID.
        /// </summary>
        public SigmaDsp DspA { get; private set; }
        public SigmaDsp DspB { get; private set; }

        public Int32 DelayA { get; protected set; }
        public Int32 DelayB { get; protected set; }
        public Int32 FxPreset { get; protected set; }

        public Boolean IsInitializing { get; protected set; }

        public Amplifier Amp { get; protected set; }
        #endregion  Properties

        #region Constructor/Destructor
        /// <summary>
        /// Each SigmaDsp receives its ID (0 for DspA, 1 for DspB) and SetComplexParameter as a
        /// delegate. The logger is keyed by the runtime type, so derived models log under their own
        /// type.
        /// </summary>
        public BRD28KBaseModel() :
            base()
        {
            UIEntities = new List<UIEntityInfo>();
            DspA = new SigmaDsp(0, SetComplexParameter);
            DspB = new SigmaDsp(1, SetComplexParameter);
            //Logger
            m_Log = LogManager.GetLog(GetType());
        }
        #endregion  Constructor/Destructor


        /// <summary>
        /// Handles ConnectionResponse event
        /// </summary>
        /// <param name="message"></param>
        void IHandle<ConnectionResponse>.Handle(ConnectionResponse message)
        {
            // The board ID is unboxed straight to Int32, so the parameters must hold an Int32
            // under BoardID.
            Int32 id = (Int32) message.Parameters[ProtocolManagerGenericParameter.BoardID];
            // Messages for other boards are dropped. Only discovery commands for this board are
            // handled.
            if (ID == id)
            {
                if (message.Command == ProtocolManagerGenericCommand.DiscoveryCommand)
                {
                    // The message's command and parameters are copied into a KarbusResponce so
                    // that the factory can build the DiscoveryEventArgs that
                    // DiscoveryCompletedHelper expects.
                    KarbusResponce responce = new KarbusResponce();
                    responce.Command = message.Command;
                    responce.Parameters = message.Parameters;
                    DiscoveryCompletedHelper(KarbusEventArgsFactory.Factorize(responce));
                }
            }
        }

        public override void ChangeStatus(DeviceStatus status)
        {
            // The whole status is replaced before StatusChanged is raised, so the handlers read
            // the new value.
            Status = status;
            OnStatusChanged(new StatusChangedEventArgs(status));
        }

        /// <summary>
        /// Changes the device link state.
        /// </summary>
        /// <param name="linkState">State of the link.</param>
        public void ChangeStatus(DeviceLinkState linkState)
        {
            // Only the link state of the current Status object is changed, and the same object is
            // published.
            Status.State = linkState;
            OnStatusChanged(new StatusChangedEventArgs(Status));
        }

        /// <summary>
        /// Changes the device link sub state.
        /// </summary>
        /// <param name="state">The state.</param>
        public void ChangeStatus(DeviceState state)
        {
            // Only the sub state is changed, and the current Status object is published as in the
            // link-state overload.
            Status.SubState = state;
            OnStatusChanged(new StatusChangedEventArgs(Status));
        }

        /// <summary>
        /// Initialize the device
        /// </summary>
        public override void Initialize()
        {
            // Every concrete model must supply its own initialization. Calling this base version
            // throws.
            throw new NotImplementedException("Initialize must be ovverided");
        }
    }
}
