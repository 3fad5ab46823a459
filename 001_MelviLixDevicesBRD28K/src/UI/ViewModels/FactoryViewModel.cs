/*
 * Provides a factory screen for one device channel. It saves the channel's DSP settings, together
 * with header and attribute values passed in as text, to a preset file, and loads such a file back
 * into the channel. It also copies one channel's settings onto another. SetManageableViewModel
 * must run before OnInitialize, because the IsFactoryPresettable flag it sets decides whether the
 * header and attribute read events are subscribed there and unsubscribed in TryClose. Those
 * events, and Load, are the only writers of the fields behind the read-only header and attribute
 * properties, and each write is followed by a property-change notice so bindings refresh.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Core.Framework.Services.Device;
using MelviLix.Audio.Components;
using MelviLix.Devices.BRD28K.Audio.Components.ViewModels;
using MelviLix.Protocols.Zalsara;
using Microsoft.Win32;
using MelviLix.Devices.BRD28K.Presets;
using System.IO;

namespace MelviLix.Devices.BRD28K.UI.ViewModels
{
    /// <summary>
    /// NonShared creation makes MEF build a separate instance for each import, so clipboard and
    /// selection state are never shared between screens.
    /// </summary>
    [Export(typeof(FactoryViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FactoryViewModel : Brd28kUIViewModelBase
    {
        /// <summary>
        /// Holds a reference to the copied channel, not a snapshot, so Paste reads that channel's
        /// values as they are when Paste runs.
        /// </summary>
        private SigmaFactoryChannelViewModel m_channelClipBoard;
        private SigmaFactoryChannelViewModel m_currentChannel;
        private string m_headerName;
        /// <summary>
        /// Header values are written only by the header read handler and by Load, and are exposed
        /// through getter-only properties.
        /// </summary>
        private int m_Id;
        private int m_Guid;
        private int m_Rev;
        private ushort m_Pow;
        private ushort m_Pf;
        /// <summary>
        /// Attribute values are written only by the attribute read handler and by Load.
        /// </summary>
        private byte m_ImpLow;
        private byte m_ImpH;
        private byte m_Type;
        private ushort m_Sensitivity;
        private float m_Adjust;

        public SigmaFactoryChannelViewModel CurrentChannel
        {
            get
            {
                return m_currentChannel;
            }
            set
            {
                m_currentChannel = value;
                // Paste is disabled when nothing has been copied or when the selected channel is
                // the copied one. For example, after Copy on channel A, selecting A gives false
                // and selecting B gives true.
                if (m_channelClipBoard == null || m_channelClipBoard == value) this.CanPaste = false;
                else this.CanPaste = true;
                // CanPaste has a plain setter with no notification, so every change to it has to
                // be announced by hand, as here.
                NotifyOfPropertyChange(() => CanPaste);
                NotifyOfPropertyChange(() => CurrentChannel);
            }
 
        }

        private bool m_bIsFactoryPresettable;
        public bool IsFactoryPresettable
        {
            get { return m_bIsFactoryPresettable; }
            // Set only in SetManageableViewModel; the setter raises no notice, so OnInitialize
            // announces it.
            private set { m_bIsFactoryPresettable = value; }
        }
        
        public FactoryViewModel()
        {
            this.IsFactoryPresettable = false;
            
        }

        public override uint UIGuid
        {
            get { return 0x1F; }
        }

        public override string Name
        {
            get { return "Factory"; }
        }

        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model))
            {
                // A model of the factory-presettable type enables the preset header and attribute
                // reads; any other model leaves the feature off.
                if (ViewModel.GetModel() as Brd28kFactoryPresettableBaseModel != null) this.IsFactoryPresettable = true;
                else this.IsFactoryPresettable = false;
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            // Subscribes only when the flag is set, which matches the unsubscribe condition in
            // TryClose so handlers are neither doubled nor left behind.
            if(IsFactoryPresettable)
            {            
                ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).PresetFactoryHeaderReadCompleted += device_PresetFactoryHeaderReadCompleted;
                ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).PresetFactoryAttributeReadCompleted += device_PresetFactoryAttributeReadCompleted;
            }

            // Selects the first factory channel, or null when there are none, and runs the
            // setter's CanPaste logic.
            this.CurrentChannel = ViewModel.FactoryChannels.FirstOrDefault();
            NotifyOfPropertyChange(() => IsFactoryPresettable);
           
            base.OnInitialize();
        }

        protected override void OnActivate()
        {
            // Setting the selection to null and back forces the setter to run again, so CanPaste
            // is recomputed against the current clipboard each time the screen is activated.
            var temp = CurrentChannel;
            CurrentChannel = null;
            CurrentChannel = temp;

            NotifyOfPropertyChange(() => CurrentChannel);

            base.OnActivate();
        }

        public override void TryClose()
        {
            // Uses the same flag check as OnInitialize, so only handlers that were added are
            // removed.
            if(IsFactoryPresettable)
            {
                ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).PresetFactoryHeaderReadCompleted -= device_PresetFactoryHeaderReadCompleted;
                ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).PresetFactoryAttributeReadCompleted -= device_PresetFactoryAttributeReadCompleted;
            }
            base.TryClose();
        }

        #region Header Attriibutes

        /// <summary>
        /// Copies the header that was read into the backing fields, then notifies each property so
        /// the view shows the new values.
        /// </summary>
        protected void device_PresetFactoryHeaderReadCompleted(object sender, ReadFactoryPresetHeaderCompletedEventArgs e)
        {
            m_headerName = e.Header.Name;
            m_Id = e.Header.Id;
            m_Guid = e.Header.Guid;
            m_Rev = e.Header.Rev;
            NotifyOfPropertyChange(() => HeaderName);
            NotifyOfPropertyChange(() => Id);
            NotifyOfPropertyChange(() => Guid);
            NotifyOfPropertyChange(() => Rev);
        }

        protected void device_PresetFactoryAttributeReadCompleted(object sender, ReadFactoryPresetAttributeCompletedEventArgs e)
        {
            // Sensibility from the device is stored as Sensitivity, and AdjustamentFactor as
            // Adjust.
            m_Pow = e.Attribute.Pow;
            m_Pf = e.Attribute.Pf;
            m_ImpLow = e.Attribute.ImpLow;
            m_ImpH = e.Attribute.ImpHi;
            m_Type = e.Attribute.Type;
            m_Sensitivity = e.Attribute.Sensibility;
            m_Adjust = e.Attribute.AdjustamentFactor;

            NotifyOfPropertyChange(() => Pow);
            NotifyOfPropertyChange(() => Pf);
            NotifyOfPropertyChange(() => ImpLow);
            NotifyOfPropertyChange(() => ImpH);
            NotifyOfPropertyChange(() => Type);
            NotifyOfPropertyChange(() => Sensitivity);
            NotifyOfPropertyChange(() => Adjust);
           
           
        }
            #endregion


        public string HeaderName
        {
            get { return m_headerName; }
        }

        public int Id
        {
            get { return m_Id; }
        }

        public int Guid
        {
            get { return m_Guid; }
        }

        public int Rev
        {
            get { return m_Rev; }
        }

        public ushort Pow
        {
            get { return m_Pow ; }
        }

        public ushort Pf
        {
            get { return m_Pf; }
        }

        public byte ImpLow
        {
            get { return m_ImpLow; }
        }

        public byte ImpH
        {
            get { return m_ImpH; }
        }

        public byte Type
        {
            get { return m_Type; }
        }

        public ushort Sensitivity
        {
            get { return m_Sensitivity; }
        }

        public float Adjust
        {
            get { return m_Adjust; }
        }


        private bool m_bReadAttributeFromDevice;
        public bool ReadAttributeFromDevice
        {
            get { return m_bReadAttributeFromDevice; }
            // Read by PrepareSave; when false, PrepareSave does nothing.
            set { m_bReadAttributeFromDevice = value; }
        }
 

    /// <summary>
    /// Every argument is text from the view. The conversions run before the dialog opens, so a
    /// non-numeric field throws FormatException, and a value out of range, such as 300 for a byte
    /// field, throws OverflowException, both before any dialog appears.
    /// </summary>
    public void Save(string headerName,string headerid,string headerRev,string headerGuid,string Pow,string ImpLo,string Type,string Pf,string Sens,string ImpHi,string adjustamentFactor) 
        {


            // Guid, Id and Rev are converted to byte, so values above 255 are rejected here even
            // though the backing fields are int.
            FactoryPresetHeaderInfo headerInfo = new FactoryPresetHeaderInfo { Name = headerName, Rev = Convert.ToByte(headerRev), Guid = Convert.ToByte(headerGuid), Id = Convert.ToByte(headerid) };

            FactoryPresetAttributeInfo attributex = new FactoryPresetAttributeInfo
            {
                AdjustamentFactor = Convert.ToSingle(adjustamentFactor),
                ImpHi = Convert.ToByte(ImpHi),
                ImpLow = Convert.ToByte(ImpLo),
                Pf = Convert.ToUInt16(Pf),
                Sensibility = Convert.ToByte(Sens),
                Type = Convert.ToByte(Type),
                Pow = Convert.ToUInt16(Pow)
            };

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = "channelPreset";
            saveDialog.DefaultExt = ".kafk";
            saveDialog.Filter = "KA Factory channel preset(.kafk)|*.kafk";

            bool? result = saveDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and only an explicit true (the user confirmed)
            // writes a file; cancel or close saves nothing.
            if (result == true)
            {
          
                var presetChannel = new FactoryPresetInfo();
                presetChannel.Header = headerInfo; 
                presetChannel.Attribute = attributex;



                presetChannel.Data.Delay = (ushort)CurrentChannel.Delay.Value;
                // True is written as 1. False is written as -1 cast to byte, which is 255 in the
                // default unchecked context, and Load maps any value other than 1 back to false.
                presetChannel.Data.Phase = (byte)(CurrentChannel.Polarity == true ? 1 : -1);
                presetChannel.Data.Volume = (float)CurrentChannel.Volume;


                // Filters are appended in the channel's order, and Load relies on that order when
                // it restores them by position.
                foreach (MelviLix.Audio.Components.ViewModels.FilterViewModel filter in CurrentChannel.Filters)
                {
                    var filterType = (FilterType)filter.Type;
                    presetChannel.Data.Filters.Add(new Filter
                    {
                        Frequency = filter.Freq,
                        Boost = filter.Boost,
                        Q = filter.Q,
                        Type = filterType

                    });
                }

                presetChannel.Data.RmsComp.Curve = (byte)CurrentChannel.RMSCompressor.Curve;
                presetChannel.Data.RmsComp.Decay = CurrentChannel.RMSCompressor.Decay.Value;
                presetChannel.Data.RmsComp.Hold = CurrentChannel.RMSCompressor.Hold.Value;
                presetChannel.Data.RmsComp.RMSTc = CurrentChannel.RMSCompressor.RMSTc.Value;

                // The peak compressor stores no RMS time constant; only the RMS compressor has
                // RMSTc.
                presetChannel.Data.PeakComp.Curve = (byte)CurrentChannel.PeakCompressor.Curve;
                presetChannel.Data.PeakComp.Decay = CurrentChannel.PeakCompressor.Decay.Value;
                presetChannel.Data.PeakComp.Hold = CurrentChannel.PeakCompressor.Hold.Value;
                presetChannel.FwVersion = ViewModel.FirmVersion;
                presetChannel.Date = DateTime.Now;
                presetChannel.DeviceType = ViewModel.Type;
                // The preset name is the chosen file name without its folder or extension, so
                // "bass.kafk" gives "bass".
                presetChannel.Name = Path.GetFileNameWithoutExtension(saveDialog.SafeFileName);
                // A default Version is 0.0.
                presetChannel.Ver = new Version();
                FactoryPresetProvider.Save(presetChannel, saveDialog.FileName);
                MessageBox.Show("Preset Saved", "K-framework", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        public void Load()
        {
            OpenFileDialog loadDialog = new OpenFileDialog();
            loadDialog.FileName = "channelPreset";
            loadDialog.DefaultExt = ".kafk";
            loadDialog.Filter = "KA Factory channel preset(.kafk)|*.kafk";

            var result = loadDialog.ShowDialog();
            // As in Save, only a confirmed dialog loads anything, and a null result from the
            // provider leaves the channel and fields unchanged.
            if (result == true)
            {
                var preset = FactoryPresetProvider.Load(loadDialog.FileName);
                if (preset != null)
                {
                    CurrentChannel.Delay.Value = preset.Data.Delay;
                    CurrentChannel.Polarity = preset.Data.Phase == 1 ? true : false;                 
                    CurrentChannel.Volume = preset.Data.Volume;
                    // Preset filters are matched to the channel's filters by position, with index
                    // a advancing once per channel filter.
                    int a = 0;
                    foreach (SigmaFilterViewModel p in CurrentChannel.Filters)
                    {
                        var filterType = preset.Data.Filters[a].Type;
                        p.Type = (int)filterType;
                        p.Freq = preset.Data.Filters[a].Frequency;
                        p.Boost = preset.Data.Filters[a].Boost;
                        p.Q = preset.Data.Filters[a].Q;                    
                        a++;                   
                    }
                    CurrentChannel.RMSCompressor.Curve = (SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve)preset.Data.RmsComp.Curve;
                    CurrentChannel.RMSCompressor.Decay.Value = preset.Data.RmsComp.Decay;
                    CurrentChannel.RMSCompressor.Hold.Value = preset.Data.RmsComp.Hold;
                    CurrentChannel.RMSCompressor.RMSTc.Value = preset.Data.RmsComp.RMSTc;

                    CurrentChannel.PeakCompressor.Curve = (SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve)preset.Data.PeakComp.Curve;
                    CurrentChannel.PeakCompressor.Decay.Value = preset.Data.PeakComp.Decay;
                    CurrentChannel.PeakCompressor.Hold.Value = preset.Data.PeakComp.Hold;


                    // Loaded attributes and header replace the values last read from the device,
                    // with the same notifications the read handlers raise.
                    m_Pow = preset.Attribute.Pow;
                    m_Pf = preset.Attribute.Pf;
                    m_ImpLow = preset.Attribute.ImpLow;
                    m_ImpH = preset.Attribute.ImpHi;
                    m_Type = preset.Attribute.Type;
                    m_Sensitivity = preset.Attribute.Sensibility;
                    m_Adjust = preset.Attribute.AdjustamentFactor;

                    NotifyOfPropertyChange(() => Pow);
                    NotifyOfPropertyChange(() => Pf);
                    NotifyOfPropertyChange(() => ImpLow);
                    NotifyOfPropertyChange(() => ImpH);
                    NotifyOfPropertyChange(() => Type);
                    NotifyOfPropertyChange(() => Sensitivity);
                    NotifyOfPropertyChange(() => Adjust);


                    m_headerName = preset.Header.Name;
                    m_Id = preset.Header.Id;
                    m_Guid = preset.Header.Guid;
                    m_Rev = preset.Header.Rev;
                    NotifyOfPropertyChange(() => HeaderName);
                    NotifyOfPropertyChange(() => Id);
                    NotifyOfPropertyChange(() => Guid);
                    NotifyOfPropertyChange(() => Rev);
                }
            }
        }
        /// <summary>
        /// Stores the selection as the clipboard source. Paste is turned off because the selected
        /// channel is now the source; selecting a different channel turns it back on through the
        /// CurrentChannel setter.
        /// </summary>
        public void Copy()
        {
            m_channelClipBoard = CurrentChannel;
            this.CanPaste = false;
            NotifyOfPropertyChange(() => CanPaste);
        }

        private bool m_bCanPaste;
        public bool CanPaste
        {
            get { return m_bCanPaste; }
            set { m_bCanPaste = value; }
        }

        /// <summary>
        /// An async void method returns to its caller at the first await, so the screen stays
        /// responsive while each filter type change runs, and the code after the loop runs only
        /// after every change has completed.
        /// </summary>
        public async void Paste()
        {
            if (m_channelClipBoard != null)
            {
                // Compressor settings are copied first, directly from the source channel's current
                // values.
                CurrentChannel.PeakCompressor.Curve = m_channelClipBoard.PeakCompressor.Curve;
                CurrentChannel.PeakCompressor.Decay.Value = m_channelClipBoard.PeakCompressor.Decay.Value;
                CurrentChannel.PeakCompressor.Hold.Value = m_channelClipBoard.PeakCompressor.Hold.Value;

                CurrentChannel.RMSCompressor.Curve = m_channelClipBoard.RMSCompressor.Curve;
                CurrentChannel.RMSCompressor.Decay.Value = m_channelClipBoard.RMSCompressor.Decay.Value;
                CurrentChannel.RMSCompressor.Hold.Value = m_channelClipBoard.RMSCompressor.Hold.Value;
                CurrentChannel.RMSCompressor.RMSTc.Value = m_channelClipBoard.RMSCompressor.RMSTc.Value;

                // The lists capture both channels' filters as they stand when the paste starts,
                // and the loop pairs them by index over the target's count.
                var TargetChannelclone = CurrentChannel.Filters.ToList();
                var currentChannelclone = m_channelClipBoard.Filters.ToList();
                var m = ViewModel.GetModel() as BRD28KBaseModel;
                for (int a = 0; a < TargetChannelclone.Count; a++)
                {
                    var param = CurrentChannel.Filters[a] as SigmaFilterViewModel;
                    // Each target filter's type is changed on the device model through its DSP and
                    // parameter IDs before frequency, boost and Q are set, so those values apply
                    // to the new filter type.
                    await m.ChangeFilterType(param.ParamFrequency.DspID, param.ParamFrequency.ParamId, (FilterType)m_channelClipBoard.Filters[a].Type);                 
                    TargetChannelclone[a].Freq = currentChannelclone[a].Freq;
                    TargetChannelclone[a].Boost = currentChannelclone[a].Boost;
                    TargetChannelclone[a].Q = currentChannelclone[a].Q;

                }


                // Delay, polarity and volume are set last, after all awaited filter changes have
                // completed.
                CurrentChannel.Delay.Value = m_channelClipBoard.Delay.Value;
                CurrentChannel.Polarity = m_channelClipBoard.Polarity;
                CurrentChannel.Volume = m_channelClipBoard.Volume;
            }

        }

        public void PrepareSave()
        {
            // Acts only when reading attributes from the device was requested; otherwise the
            // fields keep their values from the last read or Load.
            if(this.ReadAttributeFromDevice)
            {
                if (this.ViewModel.Status.State != DeviceLinkState.Opened)
                {
                    // The selected channel's position in the factory channel list tells the model
                    // which channel configuration to read.
                    int currentchannelindex = this.ViewModel.FactoryChannels.IndexOf(this.CurrentChannel);
                    // StopCheck is called before the read is started. This method does not update
                    // the header or attribute fields itself; they change only through the read
                    // handlers above.
                    this.ViewModel.StopCheck();
                    ((Brd28kFactoryPresettableBaseModel)ViewModel.GetModel()).ReadCurrentOuptuConfigurationPresetHeaderAndPayLoadOperation(currentchannelindex);
                }
            }
        }
    }
}
