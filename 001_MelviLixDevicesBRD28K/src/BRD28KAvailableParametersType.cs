namespace MelviLix.Devices.BRD28K
{
    /// <summary>
    /// Type and subtype codes used by the device; values must match the device exactly, and subtype
    /// codes are read in the context of a type.
    /// </summary>
    public static class BRD28KAvailableParametersType
    {
        /// <summary>
        /// ShelvingLow filter
        /// </summary>
        public static readonly int TYPE_LS_FILTER = 2;

        /// <summary>
        /// Shelving high
        /// </summary>
        public static readonly int TYPE_HS_FILTER = 3;

        /// <summary>
        /// Peaking filter
        /// </summary>
        public static readonly int TYPE_PK_FILTER = 4;

        /// <summary>
        /// Lowpass filter without gain
        /// </summary>
        public static readonly int TYPE_LP_FILTER_NO_GAIN = 5;

        /// <summary>
        /// Bandpass filter
        /// </summary>
        public static readonly int TYPE_BP_FILTER = 6;

        /// <summary>
        /// Highpass filter without gain
        /// </summary>
        public static readonly int TYPE_HP_FILTER_NO_GAIN = 6;

        /// <summary>
        /// Highpass 2th order butterworth filter
        /// </summary>
        public static readonly int TYPE_HP_BUTT_FILTER = 16;

        /// <summary>
        /// Lowpass with gain
        /// </summary>
        public static readonly int TYPE_LP_FILTER = 17;

        /// <summary>
        /// Highpass with gain
        /// </summary>
        public static readonly int TYPE_HP_FILTER = 18;

        /// <summary>
        /// All-pass filter.
        /// </summary>
        public static readonly int TYPE_ALLPASS_FILTER = 25;

        /// <summary>
        /// Lowpass butterworth 2th order
        /// </summary>
        public static readonly int TYPE_LP_BUTT_FILTER = 48;

        /// <summary>
        /// Mute
        /// </summary>
        public static readonly int TYPE_MUTE = 15;


        /// <summary>
        /// RMSCompressor
        /// </summary>
        public static readonly int TYPE_RMSCOMPRESSOR = 61;

        /// <summary>
        /// Volume
        /// </summary>
        public static readonly int TYPE_VOLUME = 0;

        /// <summary>
        /// Peak compressor
        /// </summary>
        public static readonly int TYPE_PEAKCOMPRESSOR = 0x17; //23th voir sigma studio

        /// <summary>
        /// Delay
        /// </summary>
        public static readonly int TYPE_DELAY = 11;

        /// <summary>
        /// Polarity
        /// </summary>
        public static readonly int TYPE_POLARITY = 47;

        /// <summary>
        /// FIR filter
        /// </summary>
        public static readonly int TYPE_FIR = 65;


        /// <summary>
        /// Sub Volume
        /// </summary>
        public static readonly int SUBTYPE_VOLUME = 33;

        /// <summary>
        /// SubFrequency for shelving, peaking, high/lowpass filter
        /// </summary>
        public static readonly int SUBTYPE_FREQ = 0;

        /// <summary>
        /// SubBoost for shelving, peaking, high/lowpass filter
        /// </summary>
        public static readonly int SUBTYPE_BOOST = 1;

        /// <summary>
        /// SubQ for shelving, peaking, high/lowpass filter
        /// </summary>
        public static readonly int SUBTYPE_Q = 2;

        /// <summary>
        /// Subfrequency for Low shelving
        /// </summary>
        public static readonly int SUBTYPE_FREQ_LS = 15;

        /// <summary>
        /// SubFrequency for high shelving
        /// </summary>
        public static readonly int SUBTYPE_FREQ_HS = 16;

        /// <summary>
        /// SubFrequency for peaking
        /// </summary>
        public static readonly int SUBTYPE_FREQ_PEAK = 17;


        /// <summary>
        /// SubSlope for High/lowpass filter (Butterworth filter)
        /// </summary>
        public static readonly int SUBTYPE_SLOPE = 34;
    }
}
