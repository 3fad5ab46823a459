/*
 * A filter built from linkable parameters for frequency, boost, slope and type, with a pluggable
 * response calculator, an enable flag and a change event.
 */
using System;

namespace MelviLix.Audio.Components
{
    public interface IParametricFilter
    {
        IParameter<float> Frequency { get; set; }
        IParameter<float> Boost { get; set; }
        IParameter<float> Slope { get; set; }
        IParameter<FilterType> Type { get; set; }
        IFilterCalcuationProvider CalculationStrategy { get; set; }
        bool IsEnable { get; set; }
        event EventHandler<AudioFilterChangedEventArgs<float>> FilterChanged;
    }
}
