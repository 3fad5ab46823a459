/*
 * Computes a parametric filter's module and phase as double-to-double dictionaries, also exposed
 * through Module and Fase, at an int Precision.
 */
using System.Collections.Generic;

namespace MelviLix.Audio.Components
{
    public interface IFilterCalcuationProvider
    {
        int Precision { get; set; }
        Dictionary<double, double> Module{get;}
        Dictionary<double, double> Fase {get;}
        Dictionary<double, double> CalculateFilterFase(IParametricFilter filter);
        Dictionary<double, double> CalculateFilterModule(IParametricFilter filter);
    }


}
