using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Devices.BRD28K.Audio.Components.Models;

using Microsoft.Win32;
using MelviLix.Protocols.Zalsara;

namespace MelviLix.Devices.Concert.UI.ViewModels {
    /// <summary>
    /// ViewModel Of Concert For GenericManagingView
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(GenericManagingViewModel))]
    public class GenericManagingViewModel : ConcertUIViewModelBase {

        /// <summary>
        /// Constant Field of the max number of preset possible concert
        /// </summary>
        private const int PRESET_MAX_NUMBER = 32;

        /// <summary>
        /// Constant Field of the default extension of the preset file
        /// </summary>
        private const string DEFAULT_PRESET_EXTENSION = ".bin";

        /// <summary>
        /// Constant Field of the default name of the preset file
        /// </summary>
        private const string DEFAULT_PRESET_FILENAME = "preset";

        /// <summary>
        /// Private Field of the current selected parameters
        /// </summary>
        private Object m_CurrentParameter;

        /// <summary>
        /// Private Field of the select parameters viewer
        /// </summary>
        private ICollectionView m_DspAAvailableParameterViewer;

        /// <summary>
        /// Private Field of the select parameters viewer
        /// </summary>
        private ICollectionView m_DspBAvailableParameterViewer;

        /// <summary>
        /// Private Field of define the parameter context
        /// use to manage the parameters view resources
        /// </summary>
        private String m_ParameterContext;

        /// <summary>
        /// /// Private Field of the preset viewer list of the concert
        /// </summary>
        private ICollectionView m_viewUserPreset;
        private ICollectionView m_viewUserSlots;
        private String m_userPresetName;

        /// <summary>
        /// Public Property of the available parameters of the DspA
        /// </summary>
        public BindableCollection<SigmaParameterViewModel> DspAAvailableParameters { get; private set; }

        /// <summary>
        /// Public Property of the available parameters of the DspB
        /// </summary>
        public BindableCollection<SigmaParameterViewModel> DspBAvailableParameters { get; private set; }

        /// <summary>
        /// Public Property of the available channels list of the concert
        /// </summary>
        public BindableCollection<SigmaChannelViewModel> Channels { get; private set; }

        /// <summary>
        /// Public Property of define the parameter context
        /// use to manage the parameters view resources
        /// </summary>
        public String ParameterContext {
            get { return this.m_ParameterContext; }
            set {
                this.m_ParameterContext = value;
                this.NotifyOfPropertyChange(() => this.ParameterContext);
            }
        }

        /// <summary>
        /// Public Property of the Selected Parameters
        /// </summary>
        public Object CurrentParameter {
            get { return this.m_CurrentParameter; }
            set {
                this.m_CurrentParameter = value;
                this.NotifyOfPropertyChange(() => this.CurrentParameter);
            }
        }

        /// <summary>
        /// Public Constructor
        /// </summary>
        public GenericManagingViewModel() {

            this.DspAAvailableParameters = new BindableCollection<SigmaParameterViewModel>();
            this.DspBAvailableParameters = new BindableCollection<SigmaParameterViewModel>();

            // Default views are used so the list controls bound to these collections share the
            // same current item, which raises CurrentChanged below.
            this.m_DspAAvailableParameterViewer = CollectionViewSource.GetDefaultView(DspAAvailableParameters);
            this.m_DspBAvailableParameterViewer = CollectionViewSource.GetDefaultView(DspBAvailableParameters);

            this.m_DspAAvailableParameterViewer.CurrentChanged += this.m_DspAvailableParameterViewer_CurrentChanged;
            this.m_DspBAvailableParameterViewer.CurrentChanged += this.m_DspBvailableParameterViewer_CurrentChanged;

            this.Channels = new BindableCollection<SigmaChannelViewModel>();

            // The slot list holds the numbers 1 to PRESET_MAX_NUMBER, one for each preset slot of
            // the device.
            this.UserSlots = new List<int>(new int[]{
               1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
               11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
               21, 22, 23, 24, 25, 26, 27, 28, 29, 30,
               31, PRESET_MAX_NUMBER});
            // The slot view's current position, counted from 0, is the slot index passed to
            // SavePreset.
            this.m_viewUserSlots = CollectionViewSource.GetDefaultView(UserSlots);
        }

        private void m_DspAvailableParameterViewer_CurrentChanged(object sender, EventArgs e)
        {
            var par = this.m_DspAAvailableParameterViewer.CurrentItem as SigmaParameterViewModel;
            this.SelecParameterHelper(par);
        }

        private void m_DspBvailableParameterViewer_CurrentChanged(object sender, EventArgs e)
        {
            var par = this.m_DspBAvailableParameterViewer.CurrentItem as SigmaParameterViewModel;
            this.SelecParameterHelper(par);
        }

        /// <summary>
        /// Method will be call on view has beeen load
        /// </summary>
        protected override void OnInitialize() {

            this.ViewModel.DspA.Parameters.ForEach((x) =>
            {
                // Entries whose Type and SubType are both 0 are left out of the lists shown to the
                // user.
                if ((x.Type != 0) || x.SubType != 0)
                    this.DspAAvailableParameters.Add(x);

            });

            this.ViewModel.DspB.Parameters.ForEach((x) =>
            {
                if ((x.Type != 0) || x.SubType != 0)
                    this.DspBAvailableParameters.Add(x);

            });

            // The preset view is taken from the shared default view of the Presets collection, so
            // its current item follows the selection in any control bound to that same collection.
            this.m_viewUserPreset = CollectionViewSource.GetDefaultView(this.ViewModel.Presets);

            base.OnInitialize();
        }

        /// <summary>
        /// Private Method to select a parameters
        /// </summary>
        /// <param name="par">Parameters to be select</param>
        private void SelecParameterHelper(SigmaParameterViewModel par) {
            if (par != null) {
                // The context is cleared first, so branches that set no context, the filter and
                // compressor ones, leave it null rather than keeping the previous parameter's
                // resources.
                this.ParameterContext = null;

                // A DspID of 0 selects DspA; any other value selects DspB.
                SigmaDsp dsp = (par.DspID == 0) ? this.ViewModel.DspA : this.ViewModel.DspB;

                // These type codes are treated as filters: the editor shown is the channel filter
                // whose frequency parameter is the selected one, not the parameter itself.
                if (
                        (par.Type == 18) ||
                        (par.Type == 3) ||
                        (par.Type == 16) ||
                        (par.Type == 17) ||
                        (par.Type == 2) ||
                        (par.Type == 48) ||
                        (par.Type == 4)
                    ) {

                    // The select parameter is a filter we try to
                    // find the channel having current parameters
                    // as a filter
                    this.ViewModel.Channels.ToList().ForEach(x =>
                    {
                        // Any stops at the first matching filter of each channel, but the walk
                        // carries on over every channel, so if several channels match, the last
                        // one wins.
                        x.Filters.Any(y =>
                        {
                            // The cast with "as" assumes every filter is a SigmaFilterViewModel;
                            // any other item gives null and the next line throws.
                            var filter = y as SigmaFilterViewModel;
                            if (filter.ParamFrequency.Equals(par)) {
                                this.CurrentParameter = filter;
                                return true;
                            }

                            return false;
                        }
                        );
                    });

                } else if (
                    par.Type == BRD28KAvailableParametersType.TYPE_VOLUME
                    && par.SubType == BRD28KAvailableParametersType.SUBTYPE_VOLUME) {

                    this.ParameterContext = "Volume";
                    this.CurrentParameter = dsp.Parameters[par.ParamId];

                } else if (
                    par.Type == BRD28KAvailableParametersType.TYPE_RMSCOMPRESSOR) {

                        // The RMS compressor editor takes four consecutive parameters starting at
                        // ParamId, e.g. ParamId 10 uses 10, 11, 12 and 13, so the DSP list must
                        // hold ParamId + 3.
                        this.CurrentParameter = new SigmaRMSCompressorViewModel(
                            dsp.Parameters[par.ParamId],
                            dsp.Parameters[par.ParamId + 1],
                            dsp.Parameters[par.ParamId + 2],
                            dsp.Parameters[par.ParamId + 3]);

                } else if (par.Type == BRD28KAvailableParametersType.TYPE_PEAKCOMPRESSOR) {

                } else if (par.Type == BRD28KAvailableParametersType.TYPE_MUTE) {
                    this.ParameterContext = "Mute";
                    this.CurrentParameter = dsp.Parameters[par.ParamId];

                } else {
                    this.ParameterContext = "Default";
                    this.CurrentParameter = dsp.Parameters[par.ParamId];
                }
            }
        }

        /// <summary>
        /// Public Method SetManageableViewModel coming from IMangeable interface
        /// </summary>
        /// <param name="model">Model is feed by the drag container view model</param>
        public override bool SetManageableViewModel(object model) {
            var retValue = base.SetManageableViewModel(model);
            // Setting a new managed model may change ViewModel, so the preset view is rebuilt over
            // the new Presets collection.
            this.m_viewUserPreset = CollectionViewSource.GetDefaultView(this.ViewModel.Presets);

            return retValue;
        }

        /// <summary>
        /// Public Method to import a firmware to concert from external location
        /// </summary>
        public void FirmwareUpdate() {
            var openFileDialog = new OpenFileDialog();

            // The default extension is the preset one, while the filter only lists firmware
            // packages.
            openFileDialog.DefaultExt = DEFAULT_PRESET_EXTENSION;
            openFileDialog.Filter = "Concert Firmware KH ( .khfwpk )|*.khfwpk";

            var result = openFileDialog.ShowDialog();
            // Only an explicit true from the dialog starts the update.
            var confirmation = result == true;
            if (confirmation && !string.IsNullOrEmpty(openFileDialog.FileName)) {
                this.ViewModel.UpdateSystemFirmware(openFileDialog.FileName);
            }

        }


        // THIS IS MEF MANAGING
        public override uint UIGuid { get { return 27; } }
        public override string Name { get { return "Concert Generic"; } }

        /// <summary>
        /// Public Method to power on lcd screen
        /// </summary>
        public void LcdOn() {
            this.ViewModel.LCD.IsOn = true;
        }

        /// <summary>
        /// Public Method to power off lcd screen
        /// </summary>
        public void LcdOff() {
            this.ViewModel.LCD.IsOn = false;
        }

        /// <summary>
        /// Public Method to read all adc valu
        /// </summary>
        public async void ReadAdc() {
            // The channels 0 to 6 are read one after another, each awaited before the next; the
            // method is async void, so a failure is not returned to the caller.
            await this.ViewModel.ReadAdc(0);
            await this.ViewModel.ReadAdc(1);
            await this.ViewModel.ReadAdc(2);
            await this.ViewModel.ReadAdc(3);
            await this.ViewModel.ReadAdc(4);
            await this.ViewModel.ReadAdc(5);
            await this.ViewModel.ReadAdc(6);
        }

        /// <summary>
        /// Public Method to rename the device
        /// </summary>
        /// <param name="name">New name of the device</param>
        public async void SetName(string name){
            // GetModel must return a ConcertBaseModel or the cast throws; the displayed name
            // changes only after the device call completes.
            await  ((ConcertBaseModel)this.ViewModel.GetModel()).SetDeviceName(name);
            this.ViewModel.Name = name;
        }

        #region [ Preset User]

        public List<Int32> UserSlots { get; set; }

        public String UserPresetName {
            get { return this.m_userPresetName; }
            set {
                this.m_userPresetName = value;
                this.NotifyOfPropertyChange(() => this.UserPresetName);
            }
        } 

        public void LoadUserPreset() {

            // A negative current position means no preset is selected, and nothing is loaded.
            if (this.m_viewUserPreset.CurrentPosition >= 0) {
                base.ViewModel.LoadPreset(this.m_viewUserPreset.CurrentPosition);
            }

        }

        public void SaveUserClick()
        {
            // The proposed name is taken from LastLoadedPresets, and the slot selection is moved
            // to the same position as the selected preset, or to the first slot when none is
            // selected.
            this.UserPresetName = base.ViewModel.LastLoadedPresets.PresetName;
            if(this.m_viewUserPreset.CurrentPosition >= 0) 
                this.m_viewUserSlots.MoveCurrentToPosition(this.m_viewUserPreset.CurrentPosition);
            else
                this.m_viewUserSlots.MoveCurrentToFirst();
        }
 
        public void SaveUserPreset() {
            

            if(this.m_viewUserSlots.CurrentPosition >= 0) {
                // The preset in the target slot is matched by the slot list position (ids are
                // 0-based), the slot the save goes to.
                var presetPosit = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == this.m_viewUserSlots.CurrentPosition);
                var result = MessageBoxResult.Yes;
                if(presetPosit != null){
                    if(presetPosit.Validity == PresetValidity.Valid){
                        result = MessageBox.Show("the preset in the current position will be deleted, continue?","K-framework",MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
                    }
                }

                if(result == MessageBoxResult.Yes){
                    // The name check is an exact, case-sensitive match against every preset,
                    // including the one in the target slot.
                    var presetName = this.ViewModel.Presets.FirstOrDefault(x => x.PresetName == UserPresetName);
                    var resultName = MessageBoxResult.Yes;
                    if(presetName != null){
                        resultName = MessageBox.Show("One preset whit the same name exist, continue ?","K-framework",MessageBoxButton.YesNo,MessageBoxImage.Asterisk);    
                    }
                    if(resultName== MessageBoxResult.Yes){
                        base.ViewModel.SavePreset(this.m_viewUserSlots.CurrentPosition,UserPresetName);
                    }
                }



            }
        }


        /// <summary>
        /// Public Method To save the preset file to a specific location
        /// </summary>  
        public async void ExportUserPreset() {
            var openFileDialog = new SaveFileDialog();

            var presetInfo = this.m_viewUserPreset.CurrentItem as SigmaPresetInfoViewModel;
            if (presetInfo != null) {
                openFileDialog.FileName = presetInfo.PresetName;
            } else {
                openFileDialog.FileName = DEFAULT_PRESET_FILENAME;
            }

            openFileDialog.DefaultExt = DEFAULT_PRESET_EXTENSION;
            openFileDialog.Filter = "Concert Preset KH (.bin)|*.bin";

            var result = openFileDialog.ShowDialog();
            // The dialog result is taken as a confirmation when it is true or null; only an
            // explicit false cancels.
            var confirmation = result == true || (result ?? true);

            if (confirmation && !string.IsNullOrEmpty(openFileDialog.FileName)) {
                // Export happens only when a preset is selected; with no selection, the dialog is
                // still shown but nothing is written.
                if (this.m_viewUserPreset.CurrentPosition >= 0) {
                    await this.ViewModel.ExportPreset(this.m_viewUserPreset.CurrentPosition, openFileDialog.FileName);
                }
            }
        }

        /// <summary>
        /// Public Method to import a preset file to a specific location
        /// </summary>
        public void ImportUserPreset() {
            // Here the lookup uses the raw list position as the PresetID, with no +1 offset, so
            // the first listed preset is looked up as PresetID 0; when no preset matches, nothing
            // is imported and no message is shown.
            var presetPosit = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == this.m_viewUserPreset.CurrentPosition);
            

            if(presetPosit != null){
                var result = MessageBoxResult.Yes;
                if(presetPosit.Validity == PresetValidity.Valid){
                    result = MessageBox.Show("the preset in the current position will be deleted, continue?","K-framework",MessageBoxButton.YesNo);
                }

                if(result == MessageBoxResult.Yes){
                    var openFileDialog =  new OpenFileDialog();
                    openFileDialog.FileName =  DEFAULT_PRESET_FILENAME;
                    openFileDialog.DefaultExt = DEFAULT_PRESET_EXTENSION;
                    openFileDialog.Filter = "Concert Preset KH (.bin)|*.bin";

                    var resultDialog = openFileDialog.ShowDialog();
                    // A true or null dialog result counts as confirmation, as in ExportUserPreset.
                    var confirmation = resultDialog == true || (resultDialog ?? true);

                    if (confirmation && !string.IsNullOrEmpty(openFileDialog.FileName))
                    {
                        
                        // The whole file is read into memory and passed on unchanged; a read
                        // failure is not caught here.
                        var importFile = File.ReadAllBytes(openFileDialog.FileName);

                        this.ViewModel.ImportPreset(this.m_viewUserPreset.CurrentPosition, importFile);
                    }

                }
            }
        }

        /// <summary>
        /// Public Method to ask confirmation for erasing a selected preset
        /// </summary>
        public void EraseUserPreset() {
            // The PresetID lookup uses the raw list position, as in ImportUserPreset; an unmatched
            // or non-valid entry is reported to the user as an empty slot.
            var getPres = this.ViewModel.Presets.FirstOrDefault(x => x.PresetID == this.m_viewUserPreset.CurrentPosition);
            if(getPres != null && getPres.Validity == PresetValidity.Valid){
                var result = MessageBox.Show("do you want delete this preset ? ","K-framework",MessageBoxButton.YesNo,MessageBoxImage.Asterisk);

                if(result == MessageBoxResult.Yes){
                    this.ViewModel.ErasePreset(getPres.PresetID);
                }
            }
            else
                MessageBox.Show("The slot is empty ","K-framework",MessageBoxButton.OK,MessageBoxImage.Asterisk);
            
        }

        #endregion

    }
}
