/*
 * Supported sample rates, each value matching the kilohertz figure in its name.
 */
namespace MelviLix.Audio.Components
{
    public enum SamplingFrequency
    {
        SampleRate48KHz = 48,
        SampleRate96KHz = 96
    }
}
