/*
 * Gives one FilterType's complex transfer value for inputs f, fzero, boost and Q.
 */
using System;
using System.Numerics;
namespace MelviLix.Audio.Components
{
    public interface IFilterStrategy
    {
        FilterType Type { get; }
        Complex CalculateFilterFdt(double f, double fzero, double boost, double Q);
    }


}
