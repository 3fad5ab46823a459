/*
 * Keeps the UI-side state of a BRD28K device in step with a BRD28KBaseModel: the preset list,
 * channel collections, the shared main delay, mute, LCD, progress values and device name. SetModel
 * must run first, because it captures the model, subscribes to its initialization and progress
 * events, and builds the components that send edits back to it. Most other members use that model
 * directly. The public preset operations await the model's async calls and then pass the results
 * to the protected model_* handlers, which update Presets and LastLoadedPresets. A finished
 * initialization or a privilege change reloads UI entities, and once StartCheck runs, a ten-second
 * dispatcher timer pings the model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Windows.Input;

using Core.Framework;
using Core.Framework.Services.Device;

using MelviLix.Protocols.Zalsara;
using MelviLix.Protocols;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Audio.Components.Models;

using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Audio.Components.Models;

using Core.Modules.UserPrivileges;
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K
{
    /// <summary>
    /// Most handlers and helpers are virtual, so a derived device view model can extend them. Each
    /// model_* handler is the one place where the result of an operation reaches the UI.
    /// </summary>
    public abstract class BRD28KViewModelBase : GenericDeviceViewModel, ISupportAliveCheck
    {
        /// <summary>
        /// Handlers test results in two ways: load and validity checks treat anything other than 1
        /// as success, while save and export treat anything other than 0 as failure.
        /// </summary>
        private const int RESULT_ERROR = 1;
        private const int RESULT_OK = 0;

        private SigmaPresetInfoViewModel m_LastLoadedPresets;
        private BRD28KBaseModel m_model;

        /// <summary>
        /// Preset ids 0 to 31 are valid. Higher ids are never added to Presets and are rejected by
        /// LoadPreset. model_GetLastPresetIdCompleted reports them as an imported workspace.
        /// </summary>
        private readonly int m_maxPreset = 32;

        public BRD28KViewModelBase()
        {
            this.Presets = new BindableCollection<SigmaPresetInfoViewModel>();
            // A placeholder with id -1 gives bindings a non-null value before the device reports
            // its last preset.
            this.LastLoadedPresets = new SigmaPresetInfoViewModel("", -1);
            this.Channels = new BindableCollection<ChannelViewModel>();
            this.InputChannels = new BindableCollection<SigmaChannelViewModel>();
            this.OutputChannels = new BindableCollection<SigmaOutputChannelViewModel>();
            this.FactoryChannels = new BindableCollection<SigmaFactoryChannelViewModel>();
            User.PrivilegeChanged += User_PrivilegeChanged;

            m_AliveCheckTimer = new DispatcherTimer();
            // The timer only gets its ten-second period here; it does not tick until StartCheck is
            // called.
            m_AliveCheckTimer.Interval = new TimeSpan(0, 0, 10);
            m_AliveCheckTimer.Tick += new EventHandler(m_AliveCheckTimer_Tick);
            Temperatures = new BindableCollection<TemperatureViewModel>();
            Protections = new BindableCollection<ProtectionViewModel>();
        }

        void m_AliveCheckTimer_Tick(object sender, EventArgs e)
        {
            // Runs on the dispatcher thread and needs SetModel to have set m_model, otherwise the
            // call throws on null.
            m_model.AliveCheck();
        }

        #region protected methods
        protected virtual void User_PrivilegeChanged(object sender, UserPrivilegeChangedEventArgs e)
        {
            // Rebuilds the UI entities whenever the user's privilege level changes.
            this.LoadUIEntities();
        }

        public override void SetModel(IDevice device)
        {
            base.SetModel(device);
            // If the device is not a BRD28KBaseModel, the as-cast leaves m_model null, and
            // SetHandler and every model call below would then throw.
            m_model = this.m_device as BRD28KBaseModel;
            this.SetHandler(this.m_model);

            this.LCD = new LCDViewModel(this.m_model, new Size(340, 220));
            // Each newly assigned device starts with an empty channel collection.
            this.Channels = new BindableCollection<ChannelViewModel>();
            // Each delay component passes its own new value, and the helper pairs it with the
            // other component's current value.
            this.MainDelayA = new SigmaDelayViewModel(SetV1000DelayAHelper);
            this.MainDelayB = new SigmaDelayViewModel(SetV1000DelayBHelper);
            this.MainMute = new RemotableComponent<bool>(SetMuteHelper);
            // Built with no setter callback, so the main temperature is only displayed and is
            // never sent back to the device.
            this.MainTemp = new RemoteComponent<double>();

        }

        public override void TryClose()
        {
            base.TryClose();
        }

        //
        // model handler that subscribe in order to refresh the ui
        //
        protected virtual void SetHandler(BRD28KBaseModel model)
        {
            // Only these three events are subscribed. Other model_* handlers are called directly
            // by the async public methods after their awaits.
            model.InitializationCompleted += model_InitializationCompleted;

            model.PresetOperationProgressChanged += model_PresetOperationProgressChanged;
            model.FirmwareUpdateProgressChanged += model_FirmwareUpdateProgressChanged;

        }

        //
        // unsubscribe handler
        //
        protected virtual void RemoveHandler(BRD28KBaseModel model)
        {
            model.InitializationCompleted -= model_InitializationCompleted;
            model.PresetOperationProgressChanged -= model_PresetOperationProgressChanged;
            model.FirmwareUpdateProgressChanged -= model_FirmwareUpdateProgressChanged;
        }
        
        protected void ChangeFilterTypeHelper(IFilter par, FilterType type)
        {
            // Reads m_device again instead of m_model. If either cast fails, nothing happens. The
            // filter is addressed by the DSP id and parameter id of its frequency parameter.
            BRD28KBaseModel model = this.m_device as BRD28KBaseModel;
            SigmaFilterViewModel param = par as SigmaFilterViewModel;
            if (model != null && param != null)
                model.ChangeFilterType(param.ParamFrequency.DspID, param.ParamFrequency.ParamId, type);
        }

        //
        // Usually you would have unique delay assigned to each channel.
        // On this specific interface all channel shares the same delay line.
        //

        //
        // when changing delay of either DspA or DspB, both of them changes. 
        // I've hooked the  handler to V1000 which is main delay.
        //
        protected virtual void SetV1000DelayAHelper(int delay)
        {
            // The device takes both delays in one command, so the other line's current value goes
            // with the new one. For example, setting A to 48 while B holds 10 sends
            // SetV1000Delay(48, 10).
            m_model.SetV1000Delay(delay, this.MainDelayB.Delaysmp);
        }
        protected virtual void SetV1000DelayBHelper(int delay)
        {
            m_model.SetV1000Delay(this.MainDelayA.Delaysmp, delay);
        }
        private void SetMuteHelper(bool mute)
        {
            // Mute is expressed as a threshold value: true sends 4000 and false sends 500.
            if (mute)

                m_model.SetMuteTh(4000);
            else
                m_model.SetMuteTh(500);
        }
        #endregion

        #region handler
        
        protected virtual void model_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Copies the fields into the existing Status object, so anything bound to Status stays
            // attached.
            this.Status.IsBusy = e.Status.IsBusy;
            this.Status.State = e.Status.State;
            this.Status.SubState = e.Status.SubState;
        }

        protected virtual void model_PresetNameLoaded(PresetNameLoadedEventArgs e)
        {
            // Updates the entry that has the same id. Otherwise it appends a new one, but only for
            // ids below 32, so Presets is kept in arrival order and not sorted.
            SigmaPresetInfoViewModel item = this.Presets.FirstOrDefault(x => x.PresetID == e.Id);
            if (item != null)
                item.PresetName = e.Name;
            else if(e.Id < m_maxPreset)
                this.Presets.Add(new SigmaPresetInfoViewModel(e.Name, e.Id));
        }

        protected virtual void model_PresetLoaded(PresetLoadedSavedEventArgs e)
        {
            // Presets is indexed by position here, which requires that the entry at position n has
            // preset id n. It holds when the presets arrived in order 0 to 31.
            if (e.Result != RESULT_ERROR)
            {
                // if the preset was properly loaded then we have to refresh all the ui
                if (e.PresetId < m_maxPreset)
                LastLoadedPresets = this.Presets[e.PresetId];
            }
            // Re-initializes even after a failed load. The resulting InitializationCompleted event
            // reseeds presets and delays and reloads UI entities.
            m_model.Initialize();
        }

        protected virtual void model_CheckPresetValidityCompleted(PresetValidityCompletedEventArgs e)
        {
            SigmaPresetInfoViewModel preset =
                this.Presets.FirstOrDefault(x => x.PresetID == e.PresetId);
            if (preset != null)
                preset.Validity = (PresetValidity)e.Validity;
        }

        protected virtual void model_GetLastPresetIdCompleted(PresetLoadedSavedEventArgs e)
        {
            // Makes a new view model that copies the name from the list entry, instead of
            // selecting that entry as model_PresetLoaded does. It uses the same positional
            // indexing. An id of 32 or more shows as "Workspace Imported" with id 0.
            if (e.PresetId < m_maxPreset)
                LastLoadedPresets = 
                    new SigmaPresetInfoViewModel
                        (this.Presets[e.PresetId].PresetName, e.PresetId);
            else // Workspace Imported
                LastLoadedPresets = new SigmaPresetInfoViewModel("Workspace Imported", 0);
        }

        protected virtual void model_ImportPresetCompleted(ImportPresetCompletedEventArgs e)
        {
        }

        protected virtual void model_ExportPresetCompleted(ExportPresetCompletedEventArgs e)
        {
            // Only a result of exactly 0 counts as a successful export.
            if (e.Result == RESULT_OK)
                MessageBox.Show("Preset exported", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            else
                MessageBox.Show("Error exporting preset", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        protected virtual void model_PresetSaved(PresetLoadedSavedEventArgs e)
        {
            if (e.Result != RESULT_OK)
                MessageBox.Show("Error Saving Preset");
        }

        protected virtual void model_InitializationCompleted(object sender, InitializationArgs<IInitializationParameters> e)
        {
            if (e != null)
            {
                // Parameters of another type skip the preset and delay updates, but LoadUIEntities
                // still runs below.
                Brd28KInitializationParamters arg = e.Parameters as Brd28KInitializationParamters;
                if (arg != null)
                {
                    foreach (SigmaPresetModel p in arg.Presets)
                    {
                        // Merges by id, the same way model_PresetNameLoaded does. Existing entries
                        // are updated in place so their bindings survive, and only ids below 32
                        // are appended.
                        SigmaPresetInfoViewModel item = this.Presets.FirstOrDefault(
                            x => x.PresetID == p.ID);

                        if (item != null)
                        {
                            item.PresetName = p.Name;
                            item.PresetID = p.ID;
                            item.Validity = p.Validity;
                        }
                        else if(p.ID < m_maxPreset)
                            this.Presets.Add(
                                new SigmaPresetInfoViewModel(p.Name, p.ID, p.Validity));
                    }

                    // If the device reports no last preset, the previous selection stays. If it
                    // reports an id missing from Presets, FirstOrDefault sets the selection to
                    // null.
                    if (arg.LastLoadedPreset != null)
                    this.LastLoadedPresets = this.Presets.FirstOrDefault(
                        x => x.PresetID == arg.LastLoadedPreset.ID);

                    // Seeds both delay views from the values stored on the device.
                    this.MainDelayA.SetDelay(arg.V1000DelayA);
                    this.MainDelayB.SetDelay(arg.V1000DelayB);
                }
            }

            this.LoadUIEntities();
            
        }

        protected virtual void model_ReadAdcCompleted(AdcReadCompletedEventArgs e)
        {
        }

        protected virtual void model_PresetOperationProgressChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
        {
            // Any positive progress shows the bar, and 0 or less hides it. For example, a final
            // value of 0 hides it.
            if (e.NewValue > 0)
                this.PresetOperationProgressVisibility = true;
            else
                this.PresetOperationProgressVisibility = false;
            this.PresetOperationProgress = e.NewValue;
            // Both properties have plain private setters that raise no event, so the change
            // notifications have to be sent explicitly here.
            this.NotifyOfPropertyChange(() => this.PresetOperationProgressVisibility);
            this.NotifyOfPropertyChange(() => this.PresetOperationProgress);
        }

        protected virtual void model_FirmwareUpdateProgressChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Uses the same rule as preset progress: a positive value shows the bar and 0 or less
            // hides it.
            if (e.NewValue > 0)
                this.FirmwareUpdateProgressVisibility = true;
            else
                this.FirmwareUpdateProgressVisibility = false;
            this.FirmwareUpdateProgress = e.NewValue;
            this.NotifyOfPropertyChange(() => this.FirmwareUpdateProgressVisibility);
            this.NotifyOfPropertyChange(() => this.FirmwareUpdateProgress);
        }

        protected virtual void model_SetMuteThresholdCompleted(SetParameterCompletedEventArgs e)
        {
        }

        protected virtual void model_GetMuteThresholdCompleted(GetValueCompleteddEventArgs<ushort> e)
        {
        }

        #endregion
        #region properties

        //
        // container of the inputs (SigmaChannelViewModel)
        public BindableCollection<ChannelViewModel> Channels { get; private set; }

        public BindableCollection<SigmaChannelViewModel> InputChannels { get; private set; }

        public BindableCollection<SigmaOutputChannelViewModel> OutputChannels { get; private set; }

        public BindableCollection<SigmaFactoryChannelViewModel> FactoryChannels { get; private set; }

        public BindableCollection<SigmaPresetInfoViewModel> Presets { get; private set; }

        public SigmaPresetInfoViewModel LastLoadedPresets
        { 
            get
            {
                return m_LastLoadedPresets;
            }

            set
            {
                m_LastLoadedPresets = value;
                // Raises a change notification on every assignment, even when the same instance is
                // assigned again.
                this.NotifyOfPropertyChange(() => LastLoadedPresets);
            }
        }

        public SigmaDelayViewModel MainDelayA { get; set; }
        public SigmaDelayViewModel MainDelayB {get; set;}
        public SigmaDsp DspA
        {
            // Casts m_device on every read, so this throws if the device is not a BRD28KBaseModel.
            get { return ((BRD28KBaseModel)m_device).DspA; }
        }
        public SigmaDsp DspB
        {
            get { return ((BRD28KBaseModel)m_device).DspB; }
        }

        public LCDViewModel LCD { get; private set; }

        public int PresetOperationProgress { get; private set; }
        public bool PresetOperationProgressVisibility { get; private set; }

        public double FirmwareUpdateProgress { get; private set; }
        public bool FirmwareUpdateProgressVisibility { get; private set; }


        public RemotableComponent<bool> MainMute { get; private set; }
        public RemoteComponent<double> MainTemp { get; private set; }

        public BindableCollection<TemperatureViewModel> Temperatures
        {
            get;
            private set;
        }

        public BindableCollection<ProtectionViewModel> Protections
        {
            get;
            private set;
        }

        public override string Name
        {
            get
            {
                // Read from the model. The setter updates the model's copy first, then sends the
                // name to the device, then notifies the UI.
                return m_model.Name;
            }
            set
            {

                m_model.Name = value;
                m_model.SetDeviceName(value);
                this.NotifyOfPropertyChange(() => Name);
            }
        }

        #endregion

        #region public methods
    
        //
        // Load preset by its index
        //
        public async void LoadPreset(int presetId)
        {
            // Ids outside 0 to 31 are ignored. Because the method is async void, a caller cannot
            // await it and does not see its exceptions. Status.SubState is set to Busy before the
            // device call starts.
            if (presetId >= 0 && presetId < m_maxPreset)
            {
                this.Status.SubState = DeviceState.Busy;

                PresetLoadedSavedEventArgs args = await m_model.LoadPreset(presetId);
                model_PresetLoaded(args);
            }
        }

        public async void SavePreset(int presetId, string presetName)
        {
            // Saves first, then, if the preset is listed, reads its validity and name back. An
            // error in either read-back is folded into args.Result. For example, a save returning
            // 0 followed by a validity read returning 1 ends with Result 1, and the error message
            // is shown.
            PresetLoadedSavedEventArgs args = await m_model.SaveCurrentPreset(presetId, presetName);

            SigmaPresetInfoViewModel currentPreset = null;
            if (this.Presets != null)
               currentPreset = this.Presets.FirstOrDefault(x => x.PresetID == presetId);
            if (currentPreset != null)
            {
                // Validity and name are fetched one after the other, not in parallel.
                PresetValidityCompletedEventArgs validity = await m_model.CheckPresetValidity(presetId);
                PresetNameLoadedEventArgs name = await m_model.GetPresetName(presetId);

                if (validity.Result != RESULT_ERROR)
                    currentPreset.Validity = (PresetValidity)validity.Validity;
                if (name.Result != RESULT_ERROR)
                    currentPreset.PresetName = name.Name;

                if (validity.Result == RESULT_ERROR ||
                    name.Result == RESULT_ERROR)
                        args.Result = RESULT_ERROR;

            }
            model_PresetSaved(args);
        }

        public async Task<ExportPresetCompletedEventArgs> ExportPreset(int presetid, string presetpath)
        {   
            // The result is shown to the user and also returned, so the caller can act on it too.
            ExportPresetCompletedEventArgs args = 
                await m_model.ExportPreset(presetid, presetpath);

            model_ExportPresetCompleted(args);

            return args;
        }

        public async void ImportPreset(int presetid, byte[] preset)
        {
            // The import result is not checked before the name and validity are read back, so the
            // list is refreshed whatever the outcome. The import handler runs last.
            ImportPresetCompletedEventArgs args = await m_model.ImportPreset(presetid, preset);
            PresetNameLoadedEventArgs name = await m_model.GetPresetName(presetid);
            model_PresetNameLoaded(name);

            PresetValidityCompletedEventArgs validity = await m_model.CheckPresetValidity(presetid);
            model_CheckPresetValidityCompleted(validity);

            model_ImportPresetCompleted(args);
        }


        public async void ErasePreset(int presetid)
        {
            // The erase result is not passed to any handler. The UI learns of the erase only
            // through the name and validity read back afterwards.
            PresetLoadedSavedEventArgs args = await m_model.ErasePreset(presetid);
            PresetNameLoadedEventArgs name = await m_model.GetPresetName(presetid);
            model_PresetNameLoaded(name);
            PresetValidityCompletedEventArgs validity = await m_model.CheckPresetValidity(presetid);
            model_CheckPresetValidityCompleted(validity);
        }

        public void UpdateSystemFirmware(string filepath)
        {
            // Not awaited. Progress reaches the UI through the FirmwareUpdateProgressChanged
            // subscription.
            m_model.SystemFirmwareUpdate(filepath);        
        }

        public async System.Threading.Tasks.Task ReadAdc(int channel)
        {
            // Returns a Task, unlike the other async commands, so callers can await completion of
            // the read.
            AdcReadCompletedEventArgs args = await m_model.ReadAdc(channel);
            model_ReadAdcCompleted(args);
        }
        #endregion
        #region ISupportAliveCheck Members
        /// <summary>
        /// Protected, so derived classes can change the period or the tick handling.
        /// </summary>
        protected DispatcherTimer m_AliveCheckTimer;

        //
        // start the ALC sequence
        // on this interface it sends a ping aver a periodic amount of time
        //
        public void StartCheck()
        {
            // Each tick calls AliveCheck on the model.
            this.m_AliveCheckTimer.Start();
        }

        public void StopCheck()
        {
            this.m_AliveCheckTimer.Stop();
        }

        /// <summary>
        /// A plain auto-property. The timer's period is set in the constructor and is not read from
        /// here.
        /// </summary>
        public TimeSpan Interval
        {
            get;
            set;
        }

        #endregion
        #region UI events

       
        /// <summary>
        /// Wraps the LCD commands of the device. Setting a property sends the matching command
        /// immediately.
        /// </summary>
        public class LCDViewModel : PropertyChangedBase
        {
            public bool IsOn
            {
                get 
                {
                    return m_IsOn; 
                }
                set 
                { 
                    m_IsOn = value;
                    // Both commands are sent with the argument 1. This setter only talks to the
                    // device and raises no change notification, unlike IsPowerOffAutomaitc.
                    if (m_IsOn)
                        m_device.SetLcdOn(1);
                    else
                        m_device.SetLcdOff(1);
                }
            }

            public Size Size
            {
                get;
                private set;
            }

            public bool IsPowerOffAutomaitc
            {
                get 
                {
                    return m_IsPowerOffAutomatic; 
                }
                set 
                { 
                    m_IsPowerOffAutomatic = value;
                    m_device.SetLcdAutoOff(value);
                    this.NotifyOfPropertyChange(() => this.IsPowerOffAutomaitc);
                }
            }

            bool m_IsOn;
            bool m_IsPowerOffAutomatic;
            BRD28KBaseModel m_device;

            /// <summary>
            /// Leaves Size at its default empty value. SetModel uses the other constructor with 340
            /// by 220.
            /// </summary>
            internal LCDViewModel(BRD28KBaseModel device)
            {
                m_device = device;
            }
            internal LCDViewModel(BRD28KBaseModel device, Size size)
            {
                m_device = device;
                Size = size;
            }
        }

        #endregion
        #region nested types
        /// <summary>
        /// Pairs a text label with a remote temperature value for display in the Temperatures list.
        /// </summary>
        public class TemperatureViewModel:PropertyChangedBase
        {
            public string Description
            {
                get;
                set;
            }

            public RemoteComponent<double> Temperature
            {
                get;
                set;
            }

            public TemperatureViewModel(string description, RemoteComponent<double> temperature)
            {
                Description = description;
                Temperature = temperature;
            }
        }

        /// <summary>
        /// Pairs a text label with a remote boolean protection flag for the Protections list.
        /// </summary>
        public class ProtectionViewModel : PropertyChangedBase
        {
            public string Description
            {
                get;
                set;
            }

            public RemoteComponent<bool> Protection
            {
                get;
                set;
            }

            public ProtectionViewModel(string description, RemoteComponent<bool> protection)
            {
                Description = description;
                Protection = protection;
            }
        }

        #endregion
        #region Drag and drop
        public virtual void PreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Only clicks whose source is a FrameworkElement start a drag. The payload is this
            // view model, so a drop target receives the whole device. WPF's DoDragDrop does not
            // return until the drop finishes.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            if (element != null)
            {
                BRD28KViewModelBase output = this; // Data for drop target
                DragDrop.DoDragDrop(element, output, DragDropEffects.Move); // Initiate drag and drop action
                e.Handled = true; // Set event as handled so when OriginalSource (parent of data we are looking for) gets it, drag and drop does not happen again
            }
        }
        #endregion

        public Amplifier Amplifier
        {
            get
            {
                // Casts m_device on every read, as DspA and DspB do.
                return ((BRD28KBaseModel)m_device).Amp;
            }
        }
    }
}
