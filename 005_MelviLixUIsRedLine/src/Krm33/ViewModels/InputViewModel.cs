/*
 * View model for a device input channel with one volume control and three parametric filters. User
 * edits arrive through the Ch1Current* properties, which write into whichever FilterViewModel
 * Ch1FilterSelected names. That filter's Freq, Boost and Q change handlers send the value to the
 * device with SetParameter, but only while isUIParameterLoaded is true, and they echo it back into
 * the Ch1Current* fields. Values read from the device arrive in device_GetParamValueCompleted and
 * device_GetParamInfoCompleted and go into F1 to F3. The call order is: the constructor builds F1
 * to F3, OnInitialize fills Ch1Filters, and OnInitComplete selects filter 1.
 */
using System.ComponentModel.Composition;
using Caliburn.Micro;

using Core.Framework;
using Core.Framework.Services.UI;
using Core.UIs.BlueLine.ViewModels;
using Core.UIs.BlueLine.ViewModels.Krm33;
using Core.UIs.BlueLine;
using System.Windows;
using MelviLix.Devices.BlueLine;
using System.Windows.Media;
using MelviLix.Audio.Components;
using MelviLix.Audio.Components.ViewModels;

namespace MelviLix.UIs.RedLine.Krm33.ViewModels
{
    /// <summary>
    /// NonShared gives every import its own instance. The class is exported both as IManagedUI and
    /// under its own type.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof(IManagedUI))]
    [Export(typeof(InputViewModel))]
    class InputViewModel : ViewModelBase
    {
        #region "Constants"
        //Parameters
        const int CH1_VOLUME_ADDR = 10;
        /// <summary>
        /// Each filter takes three consecutive device addresses in the order freq, boost, Q: filter
        /// 1 uses 1 to 3, filter 2 uses 4 to 6 and filter 3 uses 7 to 9. Volume sits at 10. The
        /// freq addresses 1, 4 and 7 are also the numbers passed to ChangeFilterType.
        /// </summary>
        const int CH1_F1_FREQ_ADDR = 1;
        const int CH1_F1_BOOST_ADDR = 2;
        const int CH1_F1_Q_ADDR = 3;
        const int CH1_F2_FREQ_ADDR = 4;
        const int CH1_F2_BOOST_ADDR = 5;
        const int CH1_F2_Q_ADDR = 6;
        const int CH1_F3_FREQ_ADDR = 7;
        const int CH1_F3_BOOST_ADDR = 8;
        const int CH1_F3_Q_ADDR = 9;

        //Default
        protected const float FREQ_DEFAULT_VAL = 1000;
        /// <summary>
        /// These reset values are written into the selected filter whenever its type changes.
        /// </summary>
        protected const float BOOST_DEFAULT_VAL = 0;
        protected const float Q_DEFAULT_VALUE = 1.41f;
        /// <summary>
        /// A Peaking filter gets Q_DEFAULT_VALUE as its Q. Any other type gets this slope value
        /// instead.
        /// </summary>
        protected const float SLOPE_DEFAULT_VALUE = 0.8f;


        #endregion
        #region "Variables"
        /// <summary>
        /// Set in the Ch1CurrentType setter just before it is written into the filter's Q.
        /// </summary>
        protected float defaultQ = 0;
        private double _ch1Volume;

        /// <summary>
        /// Created empty in the constructor and filled with F1 to F3 in OnInitialize.
        /// </summary>
        private BindableCollection<FilterViewModel> _ch1Filters;
        private FilterViewModel _f1;
        private FilterViewModel _f2;
        private FilterViewModel _f3;
  
        /// <summary>
        /// Chooses which of F1 to F3 the Ch1Current* properties read from and write to.
        /// </summary>
        private SelectedFilter _ch1FilterSelected;

        /// <summary>
        /// The fields below mirror the selected filter. Some code writes them directly so that the
        /// setters' side effects are skipped.
        /// </summary>
        private FilterType _ch1CurrentType;

        private Color _ch1FilterColor;

        /// <summary>
        /// These starting values last only until OnInitComplete selects filter 1 and copies F1's
        /// values over them.
        /// </summary>
        private double _ch1CurrentFilterFreq = 20;
        private double _ch1currentFilterBoost = 0;
        private double _ch1currentFilterQ = 1;


        #endregion
        #region "Properties"
        /// <summary>
        /// Upper bound of the volume range exposed to bindings.
        /// </summary>
        public double MaxVolume
        {
            get { return 6; }
        }

        public double MinVolume
        {
            // Lower bound of the volume range exposed to bindings.
            get { return -90; }
        }

        public double Ch1Volume
        {
            get { return _ch1Volume; }
            set
            {
                // Only the integer parts are compared, and the cast truncates toward zero. A move
                // from 3.2 to 3.8, or from 0.4 to -0.4, is dropped completely: the field keeps its
                // old value, nothing is sent and no notification is raised.
                if ((int)_ch1Volume != (int)value)
                {
                    _ch1Volume = value;
                    // Unlike the filter values, volume goes straight to the device and does not
                    // check isUIParameterLoaded.
                    device.SetParameter(0, CH1_VOLUME_ADDR, (float)value, true);
                    NotifyOfPropertyChange(() => Ch1Volume);
                }
            }
        }

        public BindableCollection<FilterViewModel> Ch1Filters
        {
            get { return _ch1Filters; }
            set
            {
                _ch1Filters = value;
                // Replacing the collection does not re-add F1 to F3; OnInitialize adds them to
                // whichever collection is set at that point.
                NotifyOfPropertyChange(() => Ch1Filters);
            }
        }

        public FilterViewModel F1
        {
            get { return _f1; }
            set
            {
                _f1 = value;
                NotifyOfPropertyChange(()=>F1);
            }
        }

        public FilterViewModel F2
        {
            get { return _f2; }
            set
            {
                _f2 = value;
                NotifyOfPropertyChange(() => F2);
            }
        }

        public FilterViewModel F3
        {
            get { return _f3; }
            set 
            { 
                _f3 = value;
                NotifyOfPropertyChange(() => F3);
            }
        }

        /// <summary>
        /// The filter types offered for selection. The constructor fills it with Peaking,
        /// HighShelving and LowShelving only.
        /// </summary>
        public BindableCollection<FilterType> FiltersType { get; set; }

        /// <summary>
        /// F1 to F3 must already exist. Selecting a filter enables only that filter and copies its
        /// values into the backing fields directly, not through the setters, so nothing is written
        /// back to the filters or the device. Any value other than the three cases only stores the
        /// field and raises the notification.
        /// </summary>
        public SelectedFilter Ch1FilterSelected
        {
            get { return _ch1FilterSelected; }
            set
            {
                _ch1FilterSelected = value;

                switch (_ch1FilterSelected)
                {
                    case SelectedFilter.Filtro1:
                        F2.IsEnable = false;
                        F3.IsEnable = false;
                        F1.IsEnable = true;
                        
                        _ch1CurrentFilterFreq = F1.Freq;
                        _ch1currentFilterBoost = F1.Boost;
                        _ch1currentFilterQ = F1.Q;
                        _ch1FilterColor = F1.FilterColor;
                        // Filter types are stored as ints on the filter and cast here, so an int
                        // with no FilterType member still passes through.
                        _ch1CurrentType = (FilterType)F1.Type;

                        NotifyOfPropertyChange(() => Ch1FilterColor);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
                        NotifyOfPropertyChange(() => Ch1CurrentType);

                        break;
                    case SelectedFilter.Filtro2:
                        F3.IsEnable = false;
                        F1.IsEnable = false;
                        F2.IsEnable = true;
                        
                        _ch1CurrentFilterFreq = F2.Freq;
                        _ch1currentFilterBoost = F2.Boost;
                        _ch1currentFilterQ = F2.Q;
                        _ch1FilterColor = F2.FilterColor;
                        _ch1CurrentType = (FilterType)F2.Type;

                        NotifyOfPropertyChange(() => Ch1FilterColor);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
                        NotifyOfPropertyChange(() => Ch1CurrentType);

                        break;
                    case SelectedFilter.Filtro3:
                        F1.IsEnable = false;
                        F2.IsEnable = false;
                        F3.IsEnable = true;

                        _ch1CurrentFilterFreq = F3.Freq;
                        _ch1currentFilterBoost = F3.Boost;
                        _ch1currentFilterQ = F3.Q;
                        _ch1FilterColor = F3.FilterColor;
                        _ch1CurrentType = (FilterType)F3.Type;

                        NotifyOfPropertyChange(() => Ch1FilterColor);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
                        NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
                        NotifyOfPropertyChange(() => Ch1CurrentType);
                    
                        break;
                }

                NotifyOfPropertyChange(() => Ch1FilterSelected);
            }
        }

        public FilterType Ch1CurrentType
        {
            get { return _ch1CurrentType; }
            set
            {
                // Setting the same type again does nothing, so it does not reset the filter's
                // values.
                if (_ch1CurrentType != value)
                {
                    // Example: switching to HighShelving gives defaultQ = 0.8, and switching to
                    // Peaking gives 1.41.
                    defaultQ = value == FilterType.Peaking ? Q_DEFAULT_VALUE : SLOPE_DEFAULT_VALUE;
                  
                    switch (Ch1FilterSelected)
                    {
                        case SelectedFilter.Filtro1:
                            // The flag is cleared while the filter is reset to 1000, 0 and
                            // defaultQ, so the change handlers skip SetParameter for these three
                            // values. They still update the Ch1Current* fields and raise
                            // notifications. The device is then told only the new type, at freq
                            // address 1.
                            isUIParameterLoaded = false;
                            F1.Freq = FREQ_DEFAULT_VAL;
                            F1.Boost = BOOST_DEFAULT_VAL;
                            F1.Q = defaultQ;
                            isUIParameterLoaded = true;

                            // The type is written after the reset and the flag is turned back on.
                            F1.Type = (int)value;
                            device.ChangeFilterType(0, 1, (int)value);
                            break;
                        case SelectedFilter.Filtro2:
                            isUIParameterLoaded = false;
                            F2.Freq = FREQ_DEFAULT_VAL;
                            F2.Boost = BOOST_DEFAULT_VAL;
                            F2.Q = defaultQ;
                            isUIParameterLoaded = true;

                            F2.Type = (int)value;
                            // 4 is filter 2's freq address.
                            device.ChangeFilterType(0, 4, (int)value);
                            
                            break;
                        case SelectedFilter.Filtro3:
                            isUIParameterLoaded = false;
                            F3.Freq = FREQ_DEFAULT_VAL;
                            F3.Boost = BOOST_DEFAULT_VAL;
                            F3.Q = defaultQ;
                            isUIParameterLoaded = true;

                            F3.Type = (int)value;
                            // 7 is filter 3's freq address.
                            device.ChangeFilterType(0, 7, (int)value);
                            break;
                    }

                    // The field is assigned only after the switch, so while the switch runs, the
                    // getter still returns the old type.
                    _ch1CurrentType = value;
                  
                    NotifyOfPropertyChange(() => Ch1CurrentType);
                }

            }
        }

        public Color Ch1FilterColor
        {
            get { return _ch1FilterColor; }
            set
            {
                // The new colour is pushed into the selected filter. Nothing is sent to the
                // device.
                if (_ch1FilterColor != value)
                {
                    _ch1FilterColor = value;

                    switch (Ch1FilterSelected)
                    {
                        case SelectedFilter.Filtro1:
                            F1.FilterColor = value;
                            break;
                        case SelectedFilter.Filtro2:
                            F2.FilterColor = value;
                            break;
                        case SelectedFilter.Filtro3:
                            F3.FilterColor = value;
                            break;
                    }

                    NotifyOfPropertyChange(() => Ch1FilterColor);
                }
            }
        }
        public double Ch1CurrentFilterFreq
        {
            get { return _ch1CurrentFilterFreq; }
            set
            {
                // The same integer-part check as Ch1Volume applies here: a change from 1000.3 to
                // 1000.9 is ignored, and that includes not copying it into the filter.
                if ((int)_ch1CurrentFilterFreq != (int)value)
                {
                    _ch1CurrentFilterFreq = value;

                    switch (Ch1FilterSelected)
                    {
                        case SelectedFilter.Filtro1:
                            // Writing to the filter is the only path to the device from here.
                            // SetParameter is called only by the filter change handlers subscribed
                            // in the constructor.
                            F1.Freq = (float)value;
                            break;
                        case SelectedFilter.Filtro2:
                            F2.Freq = (float)value;
                            break;
                        case SelectedFilter.Filtro3:
                            F3.Freq = (float)value;
                            break;
                    }

                    NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
                 }
            }
        }

        public double Ch1CurrentFilterBoost
        {
            get { return _ch1currentFilterBoost; }
            set
            {
                // Boost and Q compare exact values, so unlike frequency, fractional edits go
                // through.
                if (_ch1currentFilterBoost != value)
                {
                    _ch1currentFilterBoost = value;
                    switch (Ch1FilterSelected)
                    {
                        case SelectedFilter.Filtro1:
                            F1.Boost = (float)value;
                            break;
                        case SelectedFilter.Filtro2:
                            F2.Boost = (float)value;
                            break;
                        case SelectedFilter.Filtro3:
                            F3.Boost = (float)value;
                            break;
                    }

                    NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
                }
            }
        }

        public double Ch1CurrentFilterQ
        {
            get { return _ch1currentFilterQ; }
            set
            {
                if (_ch1currentFilterQ != value)
                {
                    _ch1currentFilterQ = value;
                    switch (Ch1FilterSelected)
                    {
                        case SelectedFilter.Filtro1:
                            F1.Q = (float)value;
                            break;
                        case SelectedFilter.Filtro2:
                            F2.Q = (float)value;
                            break;
                        case SelectedFilter.Filtro3:
                            F3.Q = (float)value;
                            break;
                    }

                    NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
                }
            }
        }
        #endregion
        #region "ctor"
        public InputViewModel()
        {
            // UIAddress lists all ten parameter addresses, volume first and then each filter's
            // freq, boost and Q.
            this.UIAddress = new int[] { CH1_VOLUME_ADDR, CH1_F1_FREQ_ADDR, CH1_F1_BOOST_ADDR, CH1_F1_Q_ADDR
                                            , CH1_F2_FREQ_ADDR, CH1_F2_BOOST_ADDR, CH1_F2_Q_ADDR, CH1_F3_FREQ_ADDR
                                            , CH1_F3_BOOST_ADDR, CH1_F3_Q_ADDR};

            Ch1Filters = new BindableCollection<FilterViewModel>();
            FiltersType = new BindableCollection<FilterType>();
            FiltersType.Add(FilterType.Peaking);
            FiltersType.Add(FilterType.HighShelving);
            FiltersType.Add(FilterType.LowShelving);

            F1 = new FilterViewModel();
            F2 = new FilterViewModel();
            F3 = new FilterViewModel();


            float value;
            // All three filters start at 1000 Hz, 0 boost and a Q of 1.41. Type is set to 4 and
            // maximum boost to 6.
            F1.Freq = F2.Freq = F3.Freq = value = FREQ_DEFAULT_VAL;
            F1.Boost = F2.Boost = F3.Boost = value = BOOST_DEFAULT_VAL;
            F1.Q = F2.Q = F3.Q = value = Q_DEFAULT_VALUE;
            F1.Type = F2.Type = F3.Type = 4;
            F1.MaxBoost = F2.MaxBoost = F3.MaxBoost = 6;

            F1.Name = "Ch1 Filter1";
            // Each filter gets its own name and colour: blue, green and red in order.
            F1.FilterColor = System.Windows.Media.Colors.Blue;
            F2.Name = "Ch1 Filter2";
            F2.FilterColor = System.Windows.Media.Colors.Green;
            F3.Name = "Ch1 Filter3";
            F3.FilterColor = System.Windows.Media.Colors.Red;


            // Each filter's three change events go to their own handlers, because each handler
            // holds the fixed device address for that filter and value.
            F1.FrequencyChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F1_FrequencyChanged);
            F1.BoostChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F1_BoostChanged);
            F1.QChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F1_QChanged);

            F2.FrequencyChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F2_FrequencyChanged);
            F2.BoostChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F2_BoostChanged);
            F2.QChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F2_QChanged);

            F3.FrequencyChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F3_FrequencyChanged);
            F3.BoostChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F3_BoostChanged);
            F3.QChanged += new System.EventHandler<System.Windows.RoutedPropertyChangedEventArgs<float>>(F3_QChanged);
        }

        /// <summary>
        /// Every handler follows the same pattern. SetParameter is called only while
        /// isUIParameterLoaded is true. The Ch1Current* field is always overwritten and notified,
        /// even when the sending filter is not the selected one, so a change on filter 2 shows in
        /// the current-filter values while filter 1 is selected.
        /// </summary>
        void F1_QChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F1_Q_ADDR, e.NewValue, true);

            _ch1currentFilterQ = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
        }

        void F1_BoostChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded )
                device.SetParameter(0, CH1_F1_BOOST_ADDR, e.NewValue, true);

            _ch1currentFilterBoost = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
               
        }

        void F1_FrequencyChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F1_FREQ_ADDR, e.NewValue, true);

            _ch1CurrentFilterFreq = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
        }

        void F2_QChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F2_Q_ADDR, e.NewValue, true);

            _ch1currentFilterQ = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
        }

        void F2_BoostChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F2_BOOST_ADDR, e.NewValue, true);

            _ch1currentFilterBoost = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
        }

        void F2_FrequencyChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F2_FREQ_ADDR, e.NewValue, true);

            _ch1CurrentFilterFreq = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
        }

        void F3_QChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {

            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F3_Q_ADDR, e.NewValue, true);

            _ch1currentFilterQ = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterQ);
        }

        void F3_BoostChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F3_BOOST_ADDR, e.NewValue, true);

            _ch1currentFilterBoost = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterBoost);
        }

        void F3_FrequencyChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<float> e)
        {
            if (isUIParameterLoaded)
                device.SetParameter(0, CH1_F3_FREQ_ADDR, e.NewValue, true);

            _ch1CurrentFilterFreq = e.NewValue;
            NotifyOfPropertyChange(() => Ch1CurrentFilterFreq);
        }
        #endregion
        /// <summary>
        /// DisplayName becomes "Input : ID-Name" only when the base accepts the model and device is
        /// non-null. The method returns the base's answer.
        /// </summary>
        public override bool SetManageableViewModel(object model)
        {
            if (base.SetManageableViewModel(model)) {
                if (device != null) {
                    DisplayName = "Input : " + device.ID + "-" + device.Name;
                }
                return true;
            }
            return false;
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Adds the filters that the constructor already built, in the order F1, F2, F3.
            Ch1Filters.Add(F1);
            Ch1Filters.Add(F2);
            Ch1Filters.Add(F3);
        }
      
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
           
        }

        public override void TryClose()
        {
            base.TryClose();
        }

        /// <summary>
        /// Selecting filter 1 here enables it and loads its values into the Ch1Current* properties.
        /// This must run after the constructor has built F1 to F3.
        /// </summary>
        protected override void OnInitComplete()
        {
            base.OnInitComplete();
            Ch1FilterSelected = SelectedFilter.Filtro1;
        }
        #region "Eventhandler"
        protected override void device_GetParamValueCompleted(object sender, GetParamValueEventArgs e)
        {
            // Any result other than Failed counts as success. A failure shows a message box and
            // closes this UI, and the base handler is not called.
            if (e.Result != (int)OperationResult.Failed)
            {

                // e.Id is matched against the address constants. Ids that match none of them are
                // only passed on to the base.
                switch (e.Id)
                {
                    case CH1_VOLUME_ADDR:
                        // Volume is written to the field directly, not through the setter, so a
                        // value read from the device is not sent back.
                        _ch1Volume = e.Value;
                        NotifyOfPropertyChange(() => Ch1Volume);
                        break;
                    case CH1_F1_FREQ_ADDR:
                        // Filter values go through the filter properties, so they reach the change
                        // handlers. Whether the handlers also send them to the device depends on
                        // isUIParameterLoaded at that moment.
                        F1.Freq = e.Value;
                        break;
                    case CH1_F1_BOOST_ADDR:
                        F1.Boost = e.Value;
                        break;
                    case CH1_F1_Q_ADDR:
                        F1.Q = e.Value;
                        break;
                    case CH1_F2_FREQ_ADDR:
                        F2.Freq = e.Value;
                        break;
                    case CH1_F2_BOOST_ADDR:
                        F2.Boost = e.Value;
                        break;
                    case CH1_F2_Q_ADDR:
                        F2.Q = e.Value;
                        break;
                    case CH1_F3_FREQ_ADDR:
                        F3.Freq = e.Value;
                        break;
                    case CH1_F3_BOOST_ADDR:
                        F3.Boost = e.Value;
                        break;
                    case CH1_F3_Q_ADDR:
                        F3.Q = e.Value;
                        break;
                }

                base.device_GetParamValueCompleted(sender, e);
            }
            else
            {
                MessageBox.Show("Error retrieving device data..\n Try to reopen this UI", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                TryClose();
            }
        }

        protected override void device_GetParamInfoCompleted(object sender, GetParamInfoEventArgs e)
        {
            // Failed info requests are handled in the same way as failed value requests.
            if (e.Result != (int)OperationResult.Failed)
            {
                // Type info is read only from the freq addresses 1, 4 and 7. The boost and Q ids
                // only reach the base.
                switch (e.Id)
                {

                    case CH1_F1_FREQ_ADDR:
                        // Writing a filter's Type here does not update _ch1CurrentType. The
                        // current type is refreshed only when the filter is selected again.
                        F1.Type = e.Type;
                        break;
                    case CH1_F2_FREQ_ADDR:
                        F2.Type = e.Type;
                        break;
                    case CH1_F3_FREQ_ADDR:
                        F3.Type = e.Type;
                        break;
                }

                base.device_GetParamInfoCompleted(sender, e);
            }
            else
            {
                MessageBox.Show("Error retrieving device data..\n Try to reopen this UI", "K-framework", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                TryClose();
            }
        }
        #endregion
        
        /// <summary>
        /// Fixed identifier returned for this UI.
        /// </summary>
        public override uint UIGuid
        {
            get { return 0x000c; }
        }



    }
}
