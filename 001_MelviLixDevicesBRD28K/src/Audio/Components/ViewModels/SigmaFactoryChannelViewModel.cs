/*
 * Models one factory-level audio channel as a view model. It extends the base channel's volume and
 * filter set with an RMS compressor, a peak compressor, two extra volume parameters and a delay
 * parameter, all supplied by the caller and kept as they are. Polarity is held as a numeric
 * parameter, but the view sees it only as a bool.
 */
using System.Collections.Generic;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    public class SigmaFactoryChannelViewModel : SigmaChannelViewModel
    {
        #region PUBLIC METHODS
        #region Contructors
        public SigmaFactoryChannelViewModel(SigmaParameterViewModel volume, IEnumerable<SigmaFilterViewModel> filters, SigmaRMSCompressorViewModel rmsCompressor, SigmaPeakCompressorViewModel peak, SigmaParameterViewModel volume1, SigmaParameterViewModel volume2, SigmaParameterViewModel delay, SigmaParameterViewModel polarity)
            : base(volume, filters)
        {
            RMSCompressor = rmsCompressor;
            PeakCompressor = peak;

            Volume1 = volume1;
            Volume2 = volume2;
            Delay = delay;

            m_PolarityParameter = polarity;
        }
        #endregion
        #endregion

        #region Properties

        #region GROUP RMSCompressor

        /// <summary>
        /// Return a RMS Compressor ViewModel 
        /// </summary>
        public SigmaRMSCompressorViewModel RMSCompressor { get; private set; }
        #endregion

        #region GROUP PeakCompressor
        /// <summary>
        /// Return a Peak Compressor ViewModel 
        /// </summary>
        public SigmaPeakCompressorViewModel PeakCompressor { get; private set; }
        #endregion

        #region GROUP Volumes

        /// <summary>
        /// Return a volume ViewModel
        /// </summary>
        public SigmaParameterViewModel Volume1 { get; private set; }

        /// <summary>
        /// Return a volume ViewModel
        /// </summary>
        public SigmaParameterViewModel Volume2 { get; private set; }

        /// <summary>
        /// Return a delay ViewModel
        /// </summary>
        public SigmaParameterViewModel Delay { get; private set; }

        /// <summary>
        /// Get/set a polarity
        /// </summary>
        public bool Polarity
        {
            // Reads true only when the stored value is exactly -1. Any other value reads false,
            // including 0 or a value written elsewhere, such as 0.5.
            get { return this.m_PolarityParameter.Value == (-1) ? true : false; }
            set
            {
                // Maps the bool back onto the two numbers the getter tells apart: true is stored
                // as -1 and false as 1.
                this.m_PolarityParameter.Value = value ? -1 : 1;
                this.NotifyOfPropertyChange(() => this.Polarity);
            }
        }
        #endregion
        #endregion

        #region PRIVATES MEMBERS
        /// <summary>
        /// Kept private so the numeric parameter is reached only through the bool Polarity
        /// property.
        /// </summary>
        private SigmaParameterViewModel m_PolarityParameter;
        #endregion
    }
}
