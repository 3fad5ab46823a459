/*
 * Models one adjustable audio filter: its type code, center frequency, boost, Q, color and enabled
 * state, plus its frequency response sampled for plotting. Each parameter setter raises a typed
 * old/new event, marks IsChanged, raises FilterChanged and then a Caliburn property notification,
 * so listeners can redraw or resend the filter. The list methods sample the complex response from
 * CalculateFilterFdt on a log grid from 20 Hz toward 20 kHz. They refill ModuleList in dB or
 * FaseList in degrees or radians, then clear IsChanged. The Check helpers clamp values to per-type
 * ranges, and of the setters only Boost applies one.
 */
using Caliburn.Micro;
using MelviLix.Audio.Components.Models;
using MelviLix.Audio.Components.ViewModels;
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Windows;

namespace MelviLix.Audio.Components.ViewModels
{
    /// <summary>
    /// Inherits NotifyOfPropertyChange from Caliburn's PropertyChangedBase, which updates bound
    /// views; the custom events below carry old and new values to code listeners.
    /// </summary>
    public class FilterViewModel : PropertyChangedBase, IFilter
    {
        /// <summary>
        /// Frequency limits in Hz used by CheckFreqValidity: 20–20000 for peaking and any other
        /// type, 20–12000 for low shelf and 1000–20000 for high shelf.
        /// </summary>
        private const float PK_MAX_FREQ = 20000;
        private const float PK_MIN_FREQ = 20;
        private const float LS_MAX_FREQ = 12000;
        private const float LS_MIN_FREQ = 20;
        private const float HS_MAX_FREQ = 20000;
        private const float HS_MIN_FREQ = 1000;
        /// <summary>
        /// Boost limits in dB used by CheckBoostValidity; the maximum also seeds MaxBoost in both
        /// constructors.
        /// </summary>
        private const float FILTER_MAX_BOOST = 15;
        private const float FILTER_MIN_BOOST = -15;
        /// <summary>
        /// Q limits used by CheckQValidity: 0.1–10 for peaking and any other type, 0.1–2 for the
        /// two shelving types.
        /// </summary>
        private const float PK_MAX_Q = 10;
        private const float PK_MIN_Q = 0.1f;
        private const float SHELVING_MAX_Q = 2;
        private const float SHELVING_MIN_Q = 0.1f;

        /// <summary>
        /// Raised after the new value is stored, for every parameter, color or enable change, and
        /// by SetFilterParamter.
        /// </summary>
        public event FilterChangedEventHandler FilterChanged;
        public event SingleFilterChangedEventHandler FilterVisibilityChanged;
        /// <summary>
        /// The typed events are raised before the backing field is written, so a handler reading
        /// the property still sees the old value; the args carry both values.
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<float>> FrequencyChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<float>> BoostChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<float>> QChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<int>> TypeChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<System.Windows.Media.Color>> ColorChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;

        /// <summary>
        /// Each list is owned by this instance and handed out without copying; every Calculate call
        /// clears and refills the same list, so a caller holding the reference sees its contents
        /// replaced.
        /// </summary>
        List<double> m_moduleList;
        List<double> m_faseList;

        public List<double> ModuleList
        {
            get { return m_moduleList; }
        }
        public List<double> FaseList
        {
            get { return m_faseList; }
        }

        System.Windows.Media.Color m_filterColor;
        public System.Windows.Media.Color FilterColor
        {
            get { return m_filterColor; }
            set
            {
                // Fires ColorChanged before storing, then FilterChanged; a color change does not
                // set IsChanged, because the response curve does not depend on it.
                OnFilterColorChanged(m_filterColor, value);
                m_filterColor = value;
                OnFilterChanged();
                NotifyOfPropertyChange(() => FilterColor);
            }
        }

        bool _isSingleFilterEnable;
        public bool IsEnable
        {
            get { return _isSingleFilterEnable; }
            set
            {
                // Raises SelectionChanged with the old and new enabled state; like the color,
                // enabling does not mark the curve stale.
                OnFilterSelectionChanged(_isSingleFilterEnable, value);
                _isSingleFilterEnable = value;
                OnFilterChanged();
                NotifyOfPropertyChange(() => IsEnable);
            }
        }

        /// <summary>
        /// Stale-curve flag: set true by Type, Freq, Boost, Q and SetFilterParamter, and set false
        /// by the three Calculate list methods once a list has been rebuilt.
        /// </summary>
        bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set { _isChanged = value; NotifyOfPropertyChange(() => IsChanged); }
        }

        string _name;
        public string Name { get { return _name; } set { _name = value; } }

        int _type;
        /// <summary>
        /// Filter Type, an integer code for the filter mode
        /// </summary>
        public virtual int Type
        {
            get { return _type; }
            // No equality check here or in the other parameter setters: assigning the current
            // value again still raises every event and notification.
            set
            {
                OnTypeChanged(_type, value);
                _type = value;
                IsChanged = true;
                OnFilterChanged();
                NotifyOfPropertyChange(() => Type);
            }
        }
        float _freq;
        /// <summary>
        /// Filter frequency
        /// </summary>
        public virtual float Freq
        {
            get { return _freq; }
            // Stores the value as given; range clamping by type exists in CheckFreqValidity but
            // this setter does not call it.
            set
            {
                OnFrequencyChanged(_freq, value);
                _freq = value;
                IsChanged = true;
                OnFilterChanged();
                NotifyOfPropertyChange(() => Freq);
            }
        }
        float _boost;
        /// <summary>
        /// Filter boost level
        /// </summary>
        public virtual float Boost
        {
            get { return _boost; }
            set
            {
                // Clamped to ±15 dB before anything else, so the event and the field both get the
                // clamped value: setting 20 stores 15 and raises BoostChanged(old, 15).
                CheckBoostValidity(value, out value);
                OnBoostChanged(_boost, value);
                _boost = value;
                IsChanged = true;
                OnFilterChanged();
                NotifyOfPropertyChange(() => Boost);
            }
        }
        float _q;
        /// <summary>
        /// Q filter
        /// </summary>
        public virtual float Q
        {
            get { return _q; }
            // Stores Q as given; CheckQValidity is not applied here.
            set
            {
                OnQChanged(_q, value);
                _q = value;
                IsChanged = true;
                OnFilterChanged();
                NotifyOfPropertyChange(() => Q);
            }
        }

        float _maxBoost;
        /// <summary>
        /// Max filter boost level
        /// </summary>
        public float MaxBoost
        {
            get { return _maxBoost; }
            set
            {
                // Unlike the other setters, this one skips notification when the value is
                // unchanged, raises no custom event and does not mark IsChanged.
                if (_maxBoost != value)
                {
                    _maxBoost = value;
                    NotifyOfPropertyChange(() => MaxBoost);
                }
            }
        }

        protected virtual void OnFrequencyChanged(float OldValue, float NewValue)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, even if a handler unsubscribes in between.
            var handler = FrequencyChanged;

            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<float>(OldValue, NewValue));
        }
        protected virtual void OnBoostChanged(float OldValue, float NewValue)
        {
            var handler = BoostChanged;

            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<float>(OldValue, NewValue));
        }
        protected virtual void OnQChanged(float OldValue, float NewValue)
        {
            var handler = QChanged;

            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<float>(OldValue, NewValue));
        }
        protected virtual void OnTypeChanged(int OldValue, int NewValue)
        {
            var handler = TypeChanged;

            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<int>(OldValue, NewValue));
        }
        /// <summary>
        /// Handlers get the filter as sender and read its parameters from it, since the args carry
        /// no values.
        /// </summary>
        protected virtual void OnFilterChanged()
        {
            var handler = FilterChanged;

            if (null != handler)
            {
                FilterChangedEventArgs e = new FilterChangedEventArgs("");
                handler(this, e);
            }
        }
        /// <summary>
        /// Passes only the sender, with no old or new values.
        /// </summary>
        protected virtual void OnFilterVisibilityChanged()
        {
            var handler = FilterVisibilityChanged;
            if (null != handler)
                handler(this);
        }
        protected virtual void OnFilterColorChanged(System.Windows.Media.Color oldValue, System.Windows.Media.Color newValue)
        {
            var handler = ColorChanged;
            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<System.Windows.Media.Color>(oldValue, newValue));
        }
        protected virtual void OnFilterSelectionChanged(bool oldValue, bool newValue)
        {
            var handler = SelectionChanged;
            if (null != handler)
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        /// <summary>
        /// Writes frequency, boost and q straight to the fields, bypassing the setters' clamping
        /// and events. Boost and Freq events fire only when the value differs from oldBoost or
        /// oldFreq. These hold the last values seen by this method, start at 0 and are never
        /// updated by the property setters. Q gets no event and no property notification here.
        /// IsChanged and FilterChanged follow on every call.
        /// </summary>
        public void SetFilterParamter(float freq, float boost, float q)
        {
            _freq = freq;
            _boost = boost;
            _q = q;

            // Example: calling twice with boost 20 raises BoostChanged(0, 20) once and stores 20
            // unclamped; the second call raises nothing for boost.
            if (_boost != oldBoost)
            {
                OnBoostChanged(oldBoost, _boost);
                oldBoost = _boost;
                NotifyOfPropertyChange(() => Boost);
            }
            if (_freq != oldFreq)
            {
                OnFrequencyChanged(oldFreq, _freq);
                oldFreq = freq;
                NotifyOfPropertyChange(() => Freq);
            }

            IsChanged = true;
            OnFilterChanged();
        }

        /// <summary>
        /// Last frequency and boost reported by SetFilterParamter; they start at 0.
        /// </summary>
        float oldFreq, oldBoost, oldQ;

        /// <summary>
        /// Leaves type, frequency, boost and Q at 0. While Freq or Q is not above zero,
        /// CalculateFilterFdt returns zero, so CalculateFilterModule fills ModuleList with negative
        /// infinity.
        /// </summary>
        public FilterViewModel()
        {
            m_moduleList = new List<double>();
            m_faseList = new List<double>();
            _maxBoost = FILTER_MAX_BOOST;
        }
        /// <summary>
        /// Routes the values through the property setters, so boost is clamped to ±15 and each
        /// assignment marks IsChanged and notifies. None of these setters reads Type, so setting it
        /// last changes nothing.
        /// </summary>
        public FilterViewModel(float freq, float boost, float q, int type)
        {
            m_moduleList = new List<double>();
            m_faseList = new List<double>();
            Freq = freq;
            Boost = boost;
            Q = q;
            Type = type;
            MaxBoost = FILTER_MAX_BOOST;
        }

        #region Filter Datapoints Calculation Methods

        /// <summary>
        /// Samples the phase in degrees on a log grid using the current Freq, Boost, Q and Type.
        /// With precision 300 the exponent runs from log10(20) ≈ 1.301 in steps of 0.01 toward
        /// log10(20000) ≈ 4.301, giving points at 20 Hz, about 20.47 Hz and so on. Floating
        /// accumulation can add or drop the last point.
        /// </summary>
        public void CalculateFilterFase(double precision)
        {
            double minLog = Math.Log10(20);
            double maxLog = Math.Log10(20000);
            // Precision should be positive; precision 0 makes the step infinite, so the loop runs
            // once and yields only the 20 Hz point.
            double step = (maxLog - minLog) / precision;

            double prevLogPos = 0, logPos;
            double faseValue = 0;

            FaseList.Clear();
            for (double i = minLog; i < maxLog; i += step)
            {
                logPos = Math.Pow(10, i);

                if (logPos != prevLogPos)
                {
                    // Complex.Phase is the atan2 angle in (−π, π], so the stored degrees lie in
                    // (−180, 180].
                    faseValue = (CalculateFilterFdt(logPos, Freq, Boost, Q, Type).Phase * 180 / Math.PI);
                    FaseList.Add(faseValue);
                }
            }
            // Marks the lists as matching the current parameters until the next setter call.
            IsChanged = false;
        }

        /// <summary>
        /// Same grid as CalculateFilterFase, but stores radians; both methods write FaseList, so
        /// its unit is set by whichever ran last.
        /// </summary>
        public void CalculateFilterFaseRad(double precision)
        {
            double minLog = Math.Log10(20);
            double maxLog = Math.Log10(20000);
            double step = (maxLog - minLog) / precision;

            double prevLogPos = 0, logPos;
            double faseValue = 0;

            FaseList.Clear();
            for (double i = minLog; i < maxLog; i += step)
            {
                logPos = Math.Pow(10, i);

                if (logPos != prevLogPos)
                {
                    faseValue = CalculateFilterFdt(logPos, Freq, Boost, Q, Type).Phase;
                    FaseList.Add(faseValue);
                }
            }
            IsChanged = false;
        }


        /// <summary>
        /// Same grid again, storing 20·log10 of the response magnitude. A peaking filter with boost
        /// 6 gives about 6 dB at its center, and a zero response gives negative infinity.
        /// </summary>
        public void CalculateFilterModule(double precision)
        {
            double minLog = Math.Log10(20);
            double maxLog = Math.Log10(20000);
            double step = (maxLog - minLog) / precision;

            double prevLogPos = 0, logPos;
            double moduleValue = 0;
            int counter = 0;

            ModuleList.Clear();
            for (double i = minLog; i < maxLog; i += step)
            {
                logPos = Math.Pow(10, i);

                if (logPos != prevLogPos)
                {
                    moduleValue = (20 * Math.Log10(CalculateFilterFdt(logPos, Freq, Boost, Q, Type).Magnitude));
                    ModuleList.Add(moduleValue);
                }
            }
            IsChanged = false;
        }

        #endregion

        #region BASE METHODS

        /// <summary>
        /// Returns 2^(k + precision), with k = 4, 3, 2 and 0 for the bands [10,100), [100,1000),
        /// [1000,10000) and [10000,100000). For example, freq 500 with precision 2 gives 2^5 = 32.
        /// Frequencies below 10 or from 100000 up return 0.
        /// </summary>
        double calculateStepFactor(int freq, int precision)
        {
            double result = 0;
            if (freq >= 10 && freq < 100)
                result = Math.Pow(2, 4 + precision);
            else if (freq >= 100 && freq < 1000)
                result = Math.Pow(2, 3 + precision);
            else if (freq >= 1000 && freq < 10000)
                result = Math.Pow(2, 2 + precision);
            else if (freq >= 10000 && freq < 100000)
                result = Math.Pow(2, precision);
            return result;
        }

        /// <summary>
        /// Returns the magnitude in dB directly, clamped to ±30. A non-positive f, fzero or Q, an
        /// unlisted type code or any exception gives 0 dB.
        /// </summary>
        double Calculate(double f, double fzero, double boost, double Q, int FilterType)
        {
            double G = 0;
            double wzero = 0;
            double result = 0;
            double cmpN = 0;
            double cmpD = 0;
            double cexpn = 0;
            double divider = 40;
            double gain = 0;
            // G = 10^(boost/40) is the square root of the linear boost: boost 6 gives G ≈ 1.413,
            // and G² ≈ 1.995 is 6 dB.
            gain = (boost / divider);
            G = Math.Pow(10, gain);
            wzero = (2 * Math.PI * fzero);
            // The 2π factors cancel, so cexpn is f/fzero: f = 2000 with fzero = 1000 gives 2.
            cexpn = 2 * Math.PI * f / (wzero);

            if (f > 0 && fzero > 0 && Q > 0)
            {
                try
                {
                    if (FilterType == 4)//peaking
                    {
                        // At cexpn = 1 the (1 − x²) terms vanish, so cmpD = 0 and cmpN/cexpd =
                        // (1/Q²)/(1/(GQ)²) = G². That gives exactly the boost in dB at the center
                        // frequency.
                        double cexpd = (((Math.Pow(1 - Math.Pow(cexpn, 2), 2) + (Math.Pow(cexpn * (1 / (G * Q)), 2)))));
                        cmpN = (Math.Pow(cexpn / Q, 2) + (Math.Pow((1 - (Math.Pow(cexpn, 2))), 2)));
                        cmpD = ((1 - (Math.Pow(cexpn, 2))) * ((((G * cexpn) / Q) - (cexpn / (G * Q)))));
                        result = 20 * Math.Log10(Math.Sqrt(Math.Pow(cmpN / cexpd, 2) + Math.Pow(cmpD / cexpd, 2)));
                    }
                    else if (FilterType == 2)//low shelving
                    {
                        // At cexpn → 0, cexpd = 1 and cmpN = G², so the response tends to the
                        // boost below fzero. For large cexpn both grow as G²·x⁴, so it tends to 0
                        // dB.
                        double cexpd = (Math.Pow(1 - G * Math.Pow(cexpn, 2), 2) + G * Math.Pow(cexpn / Q, 2));
                        cmpN = G * ((G - (Math.Pow(cexpn, 2))) * (1 - (G * Math.Pow(cexpn, 2))) + (G * Math.Pow(((cexpn) / Q), 2)));
                        cmpD = (G * cexpn) * ((Math.Sqrt(G)) / Q) * (1 - G) * (1 + Math.Pow(cexpn, 2));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((cmpN / cexpd), 2)) + (Math.Pow((cmpD / cexpd), 2)))));
                    }
                    else if (FilterType == 3)//high shelving
                    {
                        // The mirror of the low shelf: at cexpn → 0 both cmpN and cexpd equal G²,
                        // giving 0 dB. For large cexpn the ratio tends to G², giving the full
                        // boost.
                        cmpN = G * ((1 - (G * Math.Pow(cexpn, 2))) * (G - (Math.Pow(cexpn, 2))) + (Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        cmpD = (G * ((cexpn) * (((Math.Sqrt(G)) / Q)) * (G - 1 + ((Math.Pow(cexpn, 2)) * (G - 1)))));
                        double cexpd = ((Math.Pow(G - (Math.Pow(cexpn, 2)), 2) + Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((cmpN / cexpd), 2)) + (Math.Pow((cmpD / cexpd), 2)))));
                    }
                    else if (FilterType == 5) //lowpass
                    {
                        // Uses a fixed 0.7 where Q would go, so this branch ignores the Q
                        // argument; at cexpn = 1 the magnitude is 0.7, about −3.1 dB.
                        double realPart = (1 - (Math.Pow(cexpn, 2)));
                        double imaginaryPart = (-(cexpn / (0.7)));
                        double cexpd = Math.Pow(1 - Math.Pow(cexpn, 2), 2) + Math.Pow(cexpn / 0.7, 2);
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((realPart / cexpd), 2)) + (Math.Pow((imaginaryPart / cexpd), 2)))));
                    }
                    else if (FilterType == 6) //highpass
                    {
                        // Also uses the fixed 0.7; the response tends to 1 well above fzero and is
                        // 0.7 at cexpn = 1.
                        double realPart = (Math.Pow(cexpn, 2) * ((Math.Pow(cexpn, 2) - 1)));
                        double imaginaryPart = ((cexpn / 0.7) * (Math.Pow(cexpn, 2)));
                        double cexpd = (Math.Pow(1 - (Math.Pow(cexpn, 2)), 2)) + (Math.Pow(cexpn / 0.7, 2));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((realPart / cexpd), 2)) + (Math.Pow((imaginaryPart / cexpd), 2)))));
                    }
                    else if (FilterType == 48)
                    {
                        // At cexpn = 1 this is 20·log10(1/√2) ≈ −3.01 dB plus the boost.
                        result = ((20 * Math.Log10(1 / Math.Sqrt(1 + Math.Pow(cexpn, 4)))) + boost);
                    }
                    // Caps the returned value at ±30 dB, e.g. deep notches or large ratios.
                    if (result > 30) result = 30; else if (result < -30) result = -30;
                    return result;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the phase in degrees with the same setup and guards as Calculate; only
        /// resultFase is returned. The peaking and low-shelf branches use full atan2 angles. The
        /// high-shelf, lowpass and highpass branches take Atan of the imaginary/real ratio, which
        /// folds the angle into (−90, 90).
        /// </summary>
        double CalculateFase(double f, double fzero, double boost, double Q, int FilterType)
        {
            double G = 0;
            double wzero = 0;
            double result = 0;
            double cmpN = 0;
            double cmpD = 0;
            double cexpn = 0;
            double divider = 40;
            double gain = 0;
            double resultFase = 0;
            gain = (boost / divider);
            G = Math.Pow(10, gain);
            wzero = (2 * Math.PI * fzero);
            cexpn = 2 * Math.PI * f / (wzero);

            if (f > 0 && fzero > 0 && Q > 0)
            {
                try
                {
                    if (FilterType == 4)//peaking
                    {
                        double cexpd = (((Math.Pow(1 - Math.Pow(cexpn, 2), 2) + (Math.Pow(cexpn * (1 / (G * Q)), 2)))));
                        cmpN = (Math.Pow(cexpn / Q, 2) + (Math.Pow((1 - (Math.Pow(cexpn, 2))), 2)));
                        cmpD = ((1 - (Math.Pow(cexpn, 2))) * ((((G * cexpn) / Q) - (cexpn / (G * Q)))));
                        Complex fdt = new Complex(cmpN / cexpd, cmpD / cexpd);
                        resultFase = fdt.Phase * 180 / Math.PI;
                    }
                    else if (FilterType == 2)//low shelving
                    {
                        double cexpd = (Math.Pow(1 - G * Math.Pow(cexpn, 2), 2) + G * Math.Pow(cexpn / Q, 2));
                        cmpN = G * ((G - (Math.Pow(cexpn, 2))) * (1 - (G * Math.Pow(cexpn, 2))) + (G * Math.Pow(((cexpn) / Q), 2)));
                        cmpD = (G * cexpn) * ((Math.Sqrt(G)) / Q) * (1 - G) * (1 + Math.Pow(cexpn, 2));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((cmpN / cexpd), 2)) + (Math.Pow((cmpD / cexpd), 2)))));
                        double phase = Math.Atan2(cmpD / cexpd, cmpN / cexpd);
                        resultFase = phase * 180 / Math.PI;
                    }
                    else if (FilterType == 3)//high shelving
                    {
                        cmpN = G * ((1 - (G * Math.Pow(cexpn, 2))) * (G - (Math.Pow(cexpn, 2))) + (Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        cmpD = (G * ((cexpn) * (((Math.Sqrt(G)) / Q)) * (G - 1 + ((Math.Pow(cexpn, 2)) * (G - 1)))));
                        double cexpd = ((Math.Pow(G - (Math.Pow(cexpn, 2)), 2) + Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((cmpN / cexpd), 2)) + (Math.Pow((cmpD / cexpd), 2)))));
                        // Atan of the ratio loses the sign of the real part, so the result cannot
                        // tell a response from its negation.
                        double phase = Math.Atan((cmpD / cexpd) / (cmpN / cexpd));
                        resultFase = phase * 180 / Math.PI;
                    }
                    else if (FilterType == 5) //lowpass
                    {
                        double realPart = (1 - (Math.Pow(cexpn, 2)));
                        double imaginaryPart = (-(cexpn / (0.7)));
                        double cexpd = Math.Pow(1 - Math.Pow(cexpn, 2), 2) + Math.Pow(cexpn / 0.7, 2);
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((realPart / cexpd), 2)) + (Math.Pow((imaginaryPart / cexpd), 2)))));
                        double phase = Math.Atan((imaginaryPart / cexpd) / (realPart / cexpd));
                        resultFase = phase * 180 / Math.PI;
                    }
                    else if (FilterType == 6) //highpass
                    {
                        double realPart = (Math.Pow(cexpn, 2) * ((Math.Pow(cexpn, 2) - 1)));
                        double imaginaryPart = ((cexpn / 0.7) * (Math.Pow(cexpn, 2)));
                        double cexpd = (Math.Pow(1 - (Math.Pow(cexpn, 2)), 2)) + (Math.Pow(cexpn / 0.7, 2));
                        result = (20 * Math.Log10(Math.Sqrt((Math.Pow((realPart / cexpd), 2)) + (Math.Pow((imaginaryPart / cexpd), 2)))));
                        double phase = Math.Atan((imaginaryPart / cexpd) / (realPart / cexpd));
                        resultFase = phase * 180 / Math.PI;
                    }
                    else if (FilterType == 7)
                    {
                        // Type 7 only computes a magnitude, so its phase stays 0.
                        result = ((20 * Math.Log10(1 / Math.Sqrt(1 + Math.Pow(cexpn, 4)))) + boost);
                    }
                    return resultFase;
                }
                catch
                {
                    return 0;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the complex response H at frequency f; every list method reads its Magnitude or
        /// Phase. Lowpass and highpass use codes 17 and 18 here and the real Q argument, and 48 is
        /// a second-order section, not Calculate's magnitude formula. A non-positive f, fzero or Q,
        /// an unlisted code or any exception returns complex zero.
        /// </summary>
        Complex CalculateFilterFdt(double f, double fzero, double boost, double Q, int FilterType)
        {
            double G = 0;
            double wzero = 0;
            double result = 0;
            double cmpN = 0;
            double cmpD = 0;
            double cexpn = 0;
            double divider = 40;
            double gain = 0;
            Complex resultFase = new Complex();
            gain = (boost / divider);
            G = Math.Pow(10, gain);
            wzero = (2 * Math.PI * fzero);
            cexpn = 2 * Math.PI * f / (wzero);

            if (f > 0 && fzero > 0 && Q > 0)
            {
                try
                {
                    if (FilterType == 4)//peaking
                    {
                        double cexpd = (((Math.Pow(1 - Math.Pow(cexpn, 2), 2) + (Math.Pow(cexpn * (1 / (G * Q)), 2)))));
                        cmpN = (Math.Pow(cexpn / Q, 2) + (Math.Pow((1 - (Math.Pow(cexpn, 2))), 2)));
                        cmpD = ((1 - (Math.Pow(cexpn, 2))) * ((((G * cexpn) / Q) - (cexpn / (G * Q)))));
                        // Same numbers as Calculate's peaking branch, kept complex so phase is
                        // available; at cexpn = 1 this is (G², 0).
                        resultFase = new Complex(cmpN / cexpd, cmpD / cexpd);

                    }
                    else if (FilterType == 2)//low shelving
                    {
                        double cexpd = (Math.Pow(1 - G * Math.Pow(cexpn, 2), 2) + G * Math.Pow(cexpn / Q, 2));
                        cmpN = G * ((G - (Math.Pow(cexpn, 2))) * (1 - (G * Math.Pow(cexpn, 2))) + (G * Math.Pow(((cexpn) / Q), 2)));
                        cmpD = (G * cexpn) * ((Math.Sqrt(G)) / Q) * (1 - G) * (1 + Math.Pow(cexpn, 2));
                        // Real and imaginary parts share cexpd, so the magnitude matches
                        // Calculate's low-shelf dB figure.
                        resultFase = new Complex(cmpN / cexpd, cmpD / cexpd);
                    }
                    else if (FilterType == 3)//high shelving
                    {
                        cmpN = G * ((1 - (G * Math.Pow(cexpn, 2))) * (G - (Math.Pow(cexpn, 2))) + (Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        cmpD = (G * ((cexpn) * (((Math.Sqrt(G)) / Q)) * (G - 1 + ((Math.Pow(cexpn, 2)) * (G - 1)))));
                        double cexpd = ((Math.Pow(G - (Math.Pow(cexpn, 2)), 2) + Math.Pow((Math.Sqrt(G)) / Q * cexpn, 2)));
                        resultFase = new Complex(cmpN / cexpd, cmpD / cexpd);
                    }
                    else if (FilterType == 17) //lowpass
                    {
                        // This is 1/(1 − x² + jx/Q) written over its squared magnitude. At cexpn =
                        // 1 it equals −jQ, so Q = 0.707 gives magnitude 0.707 (about −3 dB) and a
                        // phase of −90°.
                        double realPart = (1 - (Math.Pow(cexpn, 2)));
                        double imaginaryPart = (-(cexpn / (Q)));
                        double cexpd = Math.Pow(1 - Math.Pow(cexpn, 2), 2) + Math.Pow(cexpn / Q, 2);
                        resultFase = new Complex(realPart / cexpd, imaginaryPart / cexpd);
                    }
                    else if (FilterType == 18) //highpass
                    {
                        // This is −x²/(1 − x² + jx/Q): it tends to 1 well above fzero, and at
                        // cexpn = 1 it equals +jQ with a phase of +90°.
                        double realPart = (Math.Pow(cexpn, 2) * ((Math.Pow(cexpn, 2) - 1)));
                        double imaginaryPart = ((cexpn / Q) * (Math.Pow(cexpn, 2)));
                        double cexpd = (Math.Pow(1 - (Math.Pow(cexpn, 2)), 2)) + (Math.Pow(cexpn / Q, 2));
                        resultFase = new Complex(realPart / cexpd, imaginaryPart / cexpd);
                    }
                    else if (FilterType == 0)
                    {
                        result = ((20 * Math.Log10(1 / Math.Sqrt(1 + Math.Pow(cexpn, 4)))) + boost);
                        // This branch scales a linear value by the boost gain and sets no imaginary
                        // part, so its phase is always 0.
                        resultFase = new Complex(((1 / Math.Sqrt(1 + Math.Pow(cexpn, 4))) * Math.Pow(10, boost / 20)), 0);
                    }
                    else if (FilterType == 48)
                    {
                        // With damping √2, |1 − x² + j√2x|² collapses to 1 + x⁴, so this is 1/(1 −
                        // x² + j√2x). At cexpn = 1 it equals −0.707j, which is −3 dB at −90°.
                        double realPart = (1 - (Math.Pow(cexpn, 2)));
                        double imaginaryPart = -((Math.Sqrt(2)) * cexpn);
                        double cexpd = 1 + Math.Pow(cexpn, 4);
                        resultFase = new Complex(realPart / cexpd, imaginaryPart / cexpd);
                    }
                    else if (FilterType == 16)
                    {
                        // Same denominator with a −x² numerator: it tends to 1 above fzero and to
                        // 0 below, and at cexpn = 1 it equals +0.707j.
                        double realPart = (Math.Pow(cexpn, 4)) - (Math.Pow(cexpn, 2));
                        double imaginaryPart = ((Math.Sqrt(2)) * (Math.Pow(cexpn, 3)));
                        double cexpd = 1 + Math.Pow(cexpn, 4);
                        resultFase = new Complex(realPart / cexpd, imaginaryPart / cexpd);
                    }
                    return resultFase;
                }
                catch
                {
                    return new Complex();
                }
            }
            else return new Complex();
        }

        #endregion

        #region CHECK METHODS

        /// <summary>
        /// Clamps by the current Type, so Type must be set before validating. For example, a low
        /// shelf at 15000 gives 12000, and a high shelf at 500 gives 1000. Any type other than the
        /// two shelves uses 20–20000.
        /// </summary>
        protected void CheckFreqValidity(float freq, out float freqOut)
        {
            switch (Type)
            {
                case (int)FilterModesShort.LShelf:
                    if (freq > LS_MAX_FREQ) freq = LS_MAX_FREQ;
                    if (freq < LS_MIN_FREQ) freq = LS_MIN_FREQ;
                    break;
                case (int)FilterModesShort.HShelf:
                    if (freq > HS_MAX_FREQ) freq = HS_MAX_FREQ;
                    if (freq < HS_MIN_FREQ) freq = HS_MIN_FREQ;
                    break;
                case (int)FilterModesShort.PK1Oct:
                default:
                    if (freq > PK_MAX_FREQ) freq = PK_MAX_FREQ;
                    if (freq < PK_MIN_FREQ) freq = PK_MIN_FREQ;
                    break;
            }

            freqOut = freq;
        }

        /// <summary>
        /// Ignores Type and MaxBoost and applies the fixed ±15 dB range, e.g. −18 becomes −15; the
        /// Boost setter relies on it.
        /// </summary>
        protected void CheckBoostValidity(float boost, out float boostOut)
        {
            if (boost > FILTER_MAX_BOOST) boost = FILTER_MAX_BOOST;
            if (boost < FILTER_MIN_BOOST) boost = FILTER_MIN_BOOST;
            boostOut = boost;
        }

        /// <summary>
        /// Also depends on the current Type: a shelving Q of 3 becomes 2, while a peaking Q of 0.05
        /// becomes 0.1.
        /// </summary>
        protected void CheckQValidity(float q, out float qOut)
        {
            switch (Type)
            {
                case (int)FilterModesShort.LShelf:
                case (int)FilterModesShort.HShelf:
                    if (q > SHELVING_MAX_Q) q = SHELVING_MAX_Q;
                    if (q < SHELVING_MIN_Q) q = SHELVING_MIN_Q;
                    break;
                case (int)FilterModesShort.PK1Oct:
                default:
                    if (q > PK_MAX_Q) q = PK_MAX_Q;
                    if (q < PK_MIN_Q) q = PK_MIN_Q;
                    break;
            }

            qOut = q;
        }
        #endregion
    }
}
