/*
 * Holds an FIR filter's sample rate, declared tap count, a list of tap components and the raw
 * coefficient bytes; the default constructor starts at 48 kHz with empty lists and zero taps.
 */
using System.Collections.Generic;

namespace MelviLix.Audio.Components
{
    public class FIRFilter
    {
        public SamplingFrequency SampleRate { get; set; }
        public int TapsNum { get; set; }

        public List<IRemotableComponent<double>> Taps { get; set; }
        public List<byte> RawFir { get; set; }

        public FIRFilter()
        {
            SampleRate = SamplingFrequency.SampleRate48KHz;
            Taps = new List<IRemotableComponent<double>>();
            RawFir = new List<byte>();
        }

        public FIRFilter(IEnumerable<byte> filter, 
            SamplingFrequency sampleRate, 
            int tapsNum)
        {
            SampleRate = sampleRate;
            // The incoming byte sequence is copied into a new list, and TapsNum is taken as given,
            // not counted from the bytes.
            RawFir = new List<byte>(filter);
            Taps = new List<IRemotableComponent<double>>();
            TapsNum = tapsNum;
        }
    }
}
