/*
 * Keeps one delay in three units (samples, milliseconds and metres) and sends it either to a
 * SigmaParameterViewModel or to a callback, depending on the constructor used. The Delaysmp setter
 * is the common path: Delayms and Delaym convert to samples and call it. It rounds down to a
 * multiple of 6, recomputes the other units, notifies, writes the parameter or callback and raises
 * DelaysmpChanged. Changes from the parameter arrive through SetDelay, which only updates the
 * shown values. Conversions use 48 samples per millisecond and 0.343 metres per millisecond, and
 * do not read Sampling.
 */
using Caliburn.Micro;
using MelviLix.Audio.Components;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    public class SigmaDelayViewModel : PropertyChangedBase
    {
        private SamplingFrequency m_Samp;
        private double m_Delayms;
        private double m_Delaym;
        private int m_Delaysmp;
        private string m_Name;
        private SigmaParameterViewModel m_delay;
        private Action<Int32> m_actionToExecute;
        private int m_RawDelaySmp;

        public SamplingFrequency Sampling
        {
            get
            {
                return m_Samp;
            }
            set
            {
                if (m_Samp != value)
                {
                    m_Samp = value;

                    NotifyOfPropertyChange(() => Sampling);
                }
            }
        }

        public double Delayms
        {
            get { return m_Delayms; }
            // Truncates to whole samples before Delaysmp rounds: 1.03 ms gives 49, which is stored
            // as 48.
            set { m_Delayms = value;  Delaysmp = (int)(value * 48); }
        }

        public double Delaym
        {
            get { return m_Delaym; }
            // Metres to samples: divide by 0.343 to get milliseconds, then multiply by 48,
            // computed in decimal and truncated to int; 0.686 m gives 96 samples.
            set { m_Delaym = value; decimal dec = (decimal)(double)value; Delaysmp = (int)(dec / (343 * (decimal)0.001) * 48); }
        }

        public int Delaysmp
        {
            get
            {
                return m_Delaysmp;
            }
            set
            {
                // The C# % operator keeps the sign, so 50 becomes 48 and -7 becomes -6.
                m_Delaysmp = value - (value % 6);
                m_Delayms = m_Delaysmp / 48.0;
                m_Delaym = (m_Delaysmp / 48.0) * 0.343;

                // This runs after the other units are computed, so an input from 0 to 5 stores 1
                // sample while Delayms and Delaym stay 0.
                if (m_Delaysmp == 0)
                    m_Delaysmp = 1;

                NotifyOfPropertyChange(() => Delayms);
                NotifyOfPropertyChange(() => Delaym);
                NotifyOfPropertyChange(() => Delaysmp);

                if (m_delay != null)
                    m_delay.Value = m_Delaysmp;

                if (m_actionToExecute != null)
                    m_actionToExecute(m_Delaysmp);

                OnDelaysmpChanged(m_Delaysmp);
            }
        }

        /// <summary>
        /// Skips the multiple-of-6 rounding and the zero clamp. The value goes to the parameter or
        /// callback first, then the three units are updated; neither DelaysmpChanged nor a Delaysmp
        /// notification is raised.
        /// </summary>
        public Int32 RawDelaySmp
        {
            get { return m_RawDelaySmp; }
            set
            {
                m_RawDelaySmp =  value;

                if (m_delay != null)
                    m_delay.Value = m_RawDelaySmp;

                if (m_actionToExecute != null)
                    m_actionToExecute(m_RawDelaySmp);

                m_Delaysmp = m_RawDelaySmp;
                m_Delayms = m_RawDelaySmp / 48.0;
                m_Delaym = (m_RawDelaySmp / 48.0) * 0.343;

                NotifyOfPropertyChange(() => Delayms);
                NotifyOfPropertyChange(() => Delaym);
                NotifyOfPropertyChange(() => RawDelaySmp);
            }
        }

        public String Info
        {
            get
            {
                return string.Format("Delay sample {0}\nDelay m {1}\nDelay ms {2}", Delaysmp, Delaym, Delayms);
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                if (m_Name != value)
                {
                    m_Name = value;

                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<Single>> DelaysmpChanged;

        /// <summary>
        /// Subscribes so that changes made on the parameter reach SetDelay; the parameter must not
        /// be null.
        /// </summary>
        public SigmaDelayViewModel(SigmaParameterViewModel parameter)
        {
            this.Sampling = SamplingFrequency.Sampling48Khz;
            this.m_delay = parameter;
            this.m_delay.ValueChanged += m_delay_ValueChanged;
        }

        /// <summary>
        /// Callback mode holds no parameter, so SetDelay runs only when called directly.
        /// </summary>
        public SigmaDelayViewModel(Action<Int32> actionOnValueChanged)
        {
            this.Sampling = SamplingFrequency.Sampling48Khz;
            this.m_actionToExecute = actionOnValueChanged;
        }


        void m_delay_ValueChanged(object sender, RoutedPropertyChangedEventArgs<float> e)
        {
            SetDelay((int)e.NewValue);
        }

        /// <summary>
        /// Same rounding as the Delaysmp setter, but with no zero clamp, write-back or event, so a
        /// value coming from the parameter is shown without being sent back to it.
        /// </summary>
        public void SetDelay(int value)
        {
            m_Delaysmp = value - (value % 6);
            m_Delayms = m_Delaysmp / 48.0;
            m_Delaym = (m_Delaysmp / 48.0) * 0.343;

            NotifyOfPropertyChange(() => Delayms);
            NotifyOfPropertyChange(() => Delaym);
            NotifyOfPropertyChange(() => Delaysmp);
        }

        protected void OnDelaysmpChanged(int value)
        {
            var handler = DelaysmpChanged;

            if (handler != null)
            {
                // Both the old and the new value in the arguments are the new sample count.
                handler(this, new RoutedPropertyChangedEventArgs<float>(value, value));
            }
        }

    }
}
