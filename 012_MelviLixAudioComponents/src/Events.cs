/*
 * Event argument types: one carries a single string, the other a read-only snapshot of a filter's
 * frequency, boost, slope and type, with the three numeric values generic over T.
 */
using System;

namespace MelviLix.Audio.Components
{
    public class FilterChangedEventArgs : EventArgs
    {
        public string Value { get; private set; }

        public FilterChangedEventArgs(string v)
        {
            Value = v;
        }
    }

    public class AudioFilterChangedEventArgs<T> : EventArgs
    {
        public T Frequency { get; private set; }

        public T Boost { get; private set; }

        public T Slope { get; private set; }

        public FilterType Type { get; private set; }

        public AudioFilterChangedEventArgs(T frequency, 
            T boost, 
            T slope, 
            FilterType type)
        {
            Frequency = frequency;
            Boost = boost;
            Slope = slope;
            Type = type;
        }
    }
}
