/*
 * Computes a filter's frequency response on a logarithmic grid from 20 Hz to 20 kHz, as dB in
 * Module and degrees in Fase. MEF supplies every exported IFilterStrategy, and each calculation
 * uses the first one whose Type matches the filter's type to get a complex transfer value per grid
 * point. The results go into two dictionaries owned by the provider and returned by reference, so
 * each call replaces what an earlier call returned, and setting Precision empties both.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using System.ComponentModel.Composition;
using System.Linq;

namespace MelviLix.Audio.Components
{
    [Export(typeof(IFilterCalcuationProvider))]
    public class FilterCalculationProvider : IFilterCalcuationProvider 
    {
        private readonly List<IFilterStrategy> m_CalculationStrategy;
        private int m_precision;

        /// <summary>
        /// Number of grid steps across the three decades; changing it empties both stored curves,
        /// since their keys belong to the old grid.
        /// </summary>
        public int Precision
        {
            get { return m_precision; }
            set
            {
                m_precision = value;
                Module.Clear();
                Fase.Clear();
            }
        }

        [ImportingConstructor]
        public FilterCalculationProvider([ImportMany]IEnumerable<IFilterStrategy> filtersStrategy)
        {
            m_CalculationStrategy = new List<IFilterStrategy>(filtersStrategy);
            Module = new Dictionary<double, double>();
            Fase = new Dictionary<double, double>();
        }

        public Dictionary<double, double> Module { get; private set; }
        public Dictionary<double, double> Fase { get; private set; }

        public Dictionary<double, double> CalculateFilterFase(IParametricFilter filter)
        {
            var startFrequency = Math.Log10(20.0);
            var stopFrequency = Math.Log10(20000.0);
            // Precision 3 gives steps of one decade, so points fall near 20, 200 and 2000 Hz;
            // Precision 0 gives an infinite width and a single point at 20 Hz.
            var intervalWidth = (stopFrequency - startFrequency) / Precision;
            double value = 0;

            //clear previous used resources
            Fase.Clear();

            // With no matching strategy the loop is skipped and the just-emptied dictionary is
            // returned.
            var currentStrategy = m_CalculationStrategy.FirstOrDefault(x => x.Type == filter.Type.Value);

            if (currentStrategy != null)
            {
                for (var t = startFrequency; t < stopFrequency; t += intervalWidth)
                {
                    var F = Math.Pow(10, t);

                    // Frequencies equal to value (0) are skipped; every key that reaches Add must
                    // be unique, or Dictionary.Add throws.
                    if (F == value) 
                        continue;

                    var fr_rad = currentStrategy.CalculateFilterFdt(F,
                                                                    filter.Frequency.Value,
                                                                    filter.Boost.Value,
                                                                    filter.Slope.Value);

                    // Phase is converted from radians to degrees.
                    var fr_fase = fr_rad.Phase*180/Math.PI;    
                    Fase.Add(F,fr_fase);
                }
            }

            return Fase;
        }

        public Dictionary<double, double> CalculateFilterModule(IParametricFilter filter)
        {
            var startFrequency = Math.Log10(20.0);
            var stopFrequency = Math.Log10(20000.0);
            // Same grid as CalculateFilterFase, so for one Precision both curves share the same
            // frequency keys.
            var intervalWidth = (stopFrequency - startFrequency) / Precision;
            double value = 0;
            double module = 0;

            //clear previous used resources
            Module.Clear();

            var currentStrategy = m_CalculationStrategy.FirstOrDefault(x => x.Type == filter.Type.Value);

            if (currentStrategy != null)
            {
                for (var t = startFrequency; t < stopFrequency; t += intervalWidth)
                {
                    var F = Math.Pow(10, t);

                    if (F == value) 
                        continue;

                    var fileterFdt = currentStrategy.CalculateFilterFdt(F,
                                                                        filter.Frequency.Value,
                                                                        filter.Boost.Value,
                                                                        filter.Slope.Value);

                    // Magnitude is expressed in dB; a zero transfer value, which the peaking
                    // strategy returns for non-positive inputs, gives negative infinity here.
                    module = 20 * Math.Log10(fileterFdt.Magnitude);
                    Module.Add(F,module);
                }
             }

             return Module;
        }
    }
}
