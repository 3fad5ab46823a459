/*
 * Exposes an RMS compressor to the view as RMS time-constant, hold and decay parameter view models
 * plus a curve choice. The curve is stored in a numeric parameter and mirrored here as an enum.
 * The main constructor fills the list of selectable curves, reads the curve parameter into the
 * enum, sets that parameter's range to -1..27, and subscribes to its ValueChanged event, so later
 * changes to the parameter update Curve and notify the view. Setting Curve writes the enum's
 * number back into the parameter. The internal parameterless constructor builds the same object
 * over four fresh SigmaParameterViewModel instances.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    /// <summary>
    /// View model associate with SigmaRMSCompressorView. 
    /// </summary>
    public class SigmaRMSCompressorViewModel : Caliburn.Micro.PropertyChangedBase
    {
        #region CTOR
        /// <summary>
        /// Internal default constructor
        /// </summary>
        internal SigmaRMSCompressorViewModel()
            : this(new SigmaParameterViewModel(), new SigmaParameterViewModel(), new SigmaParameterViewModel(), new SigmaParameterViewModel()) { }
        /// <summary>
        /// Create a new instance of RMS Compressor View model
        /// </summary>
        /// <param name="rmstc">ViewModel associate with RMS TC</param>
        /// <param name="hold">ViewModel associate with Hold</param>
        /// <param name="decay">ViewModel associate with Decay</param>
        /// <param name="curve">ViewModel associate with Curve</param>
        public SigmaRMSCompressorViewModel(SigmaParameterViewModel rmstc, SigmaParameterViewModel hold, SigmaParameterViewModel decay, SigmaParameterViewModel curve)
        {
            //Fill Data
            AvailableCurve = new BindableCollection<SigmaRMSCompressorCurve>();
            // Insertion order sets the listed order, which is not numeric. For example,
            // Limit_minus10dB (21) follows Limit_0db (1). Limit_minus8dB and Limit_minus7dB exist
            // in the enum but are not added here, and None is not offered.
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.flat);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_0db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus10dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus11dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus12db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus13dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus14dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus15db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus18db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus1dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus2dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus3db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus4dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus5dB);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus6db);
            this.AvailableCurve.Add(SigmaRMSCompressorViewModel.SigmaRMSCompressorCurve.Limit_minus9db);
            // CollectionViewSource returns the default view for this collection, the view a WPF
            // binding to AvailableCurve shares for current-item tracking.
            m_AvailableCurveManager = CollectionViewSource.GetDefaultView(this.AvailableCurve);
            //End of Fill data

            this.RMSTc = rmstc;
            this.Hold = hold;
            // RMSTc, Hold and Decay are passed through unchanged. Only the curve parameter gets an
            // enum wrapper, a range and an event subscription.
            this.Decay = decay;

            m_CurveParameter = curve;

            // The float is truncated to int and then cast. A stored 3.0 gives Limit_minus6db. This
            // read happens before the range below is applied, so the initial value is taken as
            // supplied.
            this.m_Curve = (SigmaRMSCompressorCurve)((int)m_CurveParameter.Value);

            // -1 and 27 are the lowest and highest enum members, None and Limit_minus1dB, so the
            // range covers every defined curve number.
            this.m_CurveParameter.Minimum = -1;
            this.m_CurveParameter.Maximum = 27;

            // Without this subscription, a curve value changed on the parameter would leave
            // m_Curve and the bound view stale.
            this.m_CurveParameter.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(m_CurveParameter_ValueChanged);
        }

        #endregion

        #region PROPERTIES

        #region GROUP Parameter
        /// <summary>
        /// ViewModel associate with RMS TC
        /// </summary>
        public SigmaParameterViewModel RMSTc
        {
            get { return m_RMSTc; }
            set
            {
                m_RMSTc = value;
                NotifyOfPropertyChange(() => this.RMSTc);
            }
        }

        /// <summary>
        /// ViewModel associate with Hold
        /// </summary>
        public SigmaParameterViewModel Hold
        {
            get { return m_Hold; }
            set
            {
                m_Hold = value;
                NotifyOfPropertyChange(() => this.Hold);
            }
        }

        /// <summary>
        /// ViewModel associate with Decay
        /// </summary>
        public SigmaParameterViewModel Decay
        {
            get { return m_Decay; }
            set
            {
                m_Decay = value;
                NotifyOfPropertyChange(() => this.Decay);
            }
        }

        /// <summary>
        /// The underlying numbers are the values kept in the curve parameter. They run 0 to 7, then
        /// 18 to 27, with None as -1. The gap 8 to 17 holds no member.
        /// </summary>
        public enum SigmaRMSCompressorCurve
        {
            None = -1,
            flat = 0,
            Limit_0db = 1,
            Limit_minus3db = 2,
            Limit_minus6db = 3,
            Limit_minus9db = 4,
            Limit_minus12db = 5,
            Limit_minus15db = 6,
            Limit_minus18db = 7,
            Limit_minus14dB = 18,
            Limit_minus13dB = 19,
            Limit_minus11dB = 20,
            Limit_minus10dB = 21,
            Limit_minus8dB = 22,
            Limit_minus7dB = 23,
            Limit_minus5dB = 24,
            Limit_minus4dB = 25,
            Limit_minus2dB = 26,
            Limit_minus1dB = 27
        }

        /// <summary>
        /// Get/Set Curve currently choose
        /// </summary>
        public SigmaRMSCompressorCurve Curve
        {
            get { return m_Curve; }
            set
            {
                m_Curve = value;
                // Writes the enum's number as a float, e.g. Limit_minus4dB becomes 25.0. If the
                // parameter raises ValueChanged for this write, the handler below stores the same
                // value again and notifies Curve.
                m_CurveParameter.Value = (float)value;
                NotifyOfPropertyChange(() => this.m_CurveParameter);
            }
        }

        /// <summary>
        /// Available curve
        /// </summary>
        public BindableCollection<SigmaRMSCompressorCurve> AvailableCurve
        {
            get { return m_AvailableCurve; }
            set
            {
                m_AvailableCurve = value;
                NotifyOfPropertyChange(()=> AvailableCurve);
            }
        }
        #endregion
        #endregion

        #region PRIVATES METHODS
        private void m_CurveParameter_ValueChanged(object sender, RoutedPropertyChangedEventArgs<float> e)
        {
            // An explicit float-to-enum conversion truncates toward zero, so 26.0 becomes
            // Limit_minus2dB. A value inside the gap, such as 10, gives an unnamed enum value.
            m_Curve = (SigmaRMSCompressorCurve)e.NewValue;
            NotifyOfPropertyChange(() => this.Curve);
        }

        #endregion


        #region ATTRIBUTES

        #region GROUP Parameter
        /// <summary>
        /// Associated ViewModel of RMS TC
        /// </summary>
        private SigmaParameterViewModel m_RMSTc;

        /// <summary>
        /// Associated ViewModel of Hold
        /// </summary>
        private SigmaParameterViewModel m_Hold;

        /// <summary>
        /// Associated ViewModel of Decay
        /// </summary>
        private SigmaParameterViewModel m_Decay;

        /// <summary>
        /// Associated ViewModel of Curve
        /// </summary>
        private SigmaParameterViewModel m_CurveParameter;
        /// <summary>
        /// Cached enum form of the curve parameter's value, read by the Curve getter.
        /// </summary>
        private SigmaRMSCompressorCurve m_Curve;
        private BindableCollection<SigmaRMSCompressorCurve> m_AvailableCurve;
        /// <summary>
        /// Default collection view over m_AvailableCurve, set once in the constructor.
        /// </summary>
        private ICollectionView m_AvailableCurveManager;
        #endregion
        #endregion
    }
}
