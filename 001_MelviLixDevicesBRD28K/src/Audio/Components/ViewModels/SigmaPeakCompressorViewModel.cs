/*
 * Exposes a peak compressor to the view as hold and decay parameter view models plus a curve
 * choice. The curve is stored in a numeric parameter and mirrored here as an enum. The constructor
 * fills the list of selectable curves, reads the parameter's current value into the enum, and
 * subscribes to the parameter's ValueChanged event. From then on, a value changed on the parameter
 * updates Curve and raises its change notification. Setting Curve writes the enum's underlying
 * number back into the parameter. The parameter and the enum field are therefore two views of one
 * value, and both paths keep them equal.
 */
using System;

using System.ComponentModel.Composition;
using System.Windows;
using System.ComponentModel;
using System.Windows.Data;

using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    /// <summary>
    /// View model associate with SigmaPeakCompressorView. 
    /// </summary>
    public class SigmaPeakCompressorViewModel : Caliburn.Micro.PropertyChangedBase
    {
        #region PUBLIC METHODS

        #region Constructors
        /// <summary>
        /// Create a new instance of Peak Compressor View model
        /// </summary>
        /// <param name="hold">ViewModel associate with Hold</param>
        /// <param name="decay">ViewModel associate with Decay</param>
        /// <param name="curve">ViewModel associate with Curve</param>
        public SigmaPeakCompressorViewModel(SigmaParameterViewModel hold, SigmaParameterViewModel decay, SigmaParameterViewModel curve)
        {
            //Fill Data
            AvailableCurve = new BindableCollection<SigmaPeakCompressorCurve>();
            // The insertion order is the order the choices are listed, not their numeric order.
            // For example, Limit_minus1db (28) comes right after Limit_0db (8), and the plus
            // curves come last. None is not offered.
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.flat);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_0db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus1db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus2db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus3db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus6db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus9db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus12db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus15db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_minus18db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_plus1db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_plus2db);
            this.AvailableCurve.Add(SigmaPeakCompressorViewModel.SigmaPeakCompressorCurve.Limit_plus3db);
            // CollectionViewSource returns the default view for this collection, the same view a
            // WPF binding to AvailableCurve uses for current-item tracking.
            m_AvailableCurveManager = CollectionViewSource.GetDefaultView(this.AvailableCurve);
            //End of Fill data

            this.Hold = hold;
            // Hold and Decay are passed through unchanged. Only the curve parameter gets an enum
            // wrapper and an event subscription.
            this.Decay = decay;

            m_CurveParameter = curve;

            // The float is truncated to int and then cast. A stored 9.0 gives Limit_minus3db. A
            // number that is no member, such as 5, still casts without error and yields an unnamed
            // enum value.
            this.m_Curve = (SigmaPeakCompressorCurve)((int)m_CurveParameter.Value);

            // Without this subscription, a curve value changed on the parameter would leave
            // m_Curve and the bound view stale.
            this.m_CurveParameter.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(m_CurveParameter_ValueChanged);
        }

        #endregion
        #endregion

        #region PROPERTIES

        #region GROUP Parameter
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
        /// The underlying numbers are the values kept in the curve parameter. They are not
        /// contiguous: 0, then 8 to 17, then 28 and 29, with None as -1.
        /// </summary>
        public enum SigmaPeakCompressorCurve
        {
            None = -1,
            flat = 0,
            Limit_0db = 8,
            Limit_minus3db = 9,
            Limit_minus6db = 10,
            Limit_minus9db = 11,
            Limit_minus12db = 12,
            Limit_minus15db = 13,
            Limit_minus18db = 14,
            Limit_plus3db = 15,
            Limit_plus2db = 16,
            Limit_plus1db = 17,
            Limit_minus1db = 28,
            Limit_minus2db = 29
        }

        /// <summary>
        /// Get/Set Curve currently choose
        /// </summary>
        public SigmaPeakCompressorCurve Curve
        {
            get { return m_Curve; }
            set
            {
                m_Curve = value;
                // Writes the enum's number as a float, e.g. Limit_plus1db becomes 17.0. If the
                // parameter raises ValueChanged for this write, the handler below stores the same
                // value again and notifies Curve.
                m_CurveParameter.Value = (float)value;
                NotifyOfPropertyChange(() => this.m_CurveParameter);
            }
        }

        /// <summary>
        /// Available curve
        /// </summary>
        public BindableCollection<SigmaPeakCompressorCurve> AvailableCurve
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
            // An explicit float-to-enum conversion truncates toward zero, so 16.0 becomes
            // Limit_plus2db. The notification lets bindings on Curve refresh after the parameter
            // changes.
            m_Curve = (SigmaPeakCompressorCurve)e.NewValue;
            NotifyOfPropertyChange(() => this.Curve);
        }

        #endregion


        #region ATTRIBUTES

        #region GROUP Parameter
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
        private SigmaPeakCompressorCurve m_Curve;
        private BindableCollection<SigmaPeakCompressorCurve> m_AvailableCurve;
        /// <summary>
        /// Default collection view over m_AvailableCurve, set once in the constructor.
        /// </summary>
        private ICollectionView m_AvailableCurveManager;
        #endregion
        #endregion
    }
}
