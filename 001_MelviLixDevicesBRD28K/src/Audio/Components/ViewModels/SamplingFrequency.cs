namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    /// <summary>
    /// Enumerador que representa las frecuencias de sampleoo del DSP
    /// </summary>
    public enum SamplingFrequency
    {
        Sampling48Khz = 48,
        Sampling96Khz = 96,
        /// <summary>
        /// Equals 192, twice the 96 kHz value.
        /// </summary>
        Sampling192Khz = Sampling96Khz * 2
    }
}
