/*
 * View model for one parametric filter band that holds frequency, boost, slope and type as
 * parameter objects. The full constructor stores the first three parameters directly and builds
 * its own type parameter, whose change callback passes this filter and the new type to
 * actionOnTypeChanged. OnTypeChangedRaisingHelper raises FilterChanged with a snapshot of the
 * current values.
 */
using System;
using Caliburn.Micro;

namespace MelviLix.Audio.Components.ViewModels
{
    public class ParametericFilterViewModel : PropertyChangedBase, IParametricFilter
    {
        private const float PK_MAX_FREQ = 20000;
        private const float PK_MIN_FREQ = 20;
        private const float LS_MAX_FREQ = 12000;
        private const float LS_MIN_FREQ = 20;
        private const float HS_MAX_FREQ = 20000;
        private const float HS_MIN_FREQ = 1000;
        private const float FILTER_MAX_BOOST = 15f;
        private const float FILTER_MIN_BOOST = -15f;
        private const float PK_MAX_Q = 10f;
        private const float PK_MIN_Q = 0.1f;
        private const float SHELVING_MAX_Q = 2f;
        private const float SHELVING_MIN_Q = 0.1f;
        // ReSharper disable once EventNeverSubscribedTo.Global
        public event EventHandler<AudioFilterChangedEventArgs<float>> FilterChanged;

        public IParameter<float> Frequency { get; set; }

        public IParameter<float> Boost { get; set; }

        public IParameter<float> Slope { get; set; }

        public IParameter<FilterType> Type { get; set; }

        /// <summary>
        /// Neither constructor sets this; it must be assigned from outside.
        /// </summary>
        public IFilterCalcuationProvider CalculationStrategy { get; set; }

        private bool _isEnable;
        public bool IsEnable
        {
            get { return _isEnable; }
            set { _isEnable = value; }
        }

        /// <summary>
        /// Leaves all parameters null, so they must be assigned before OnTypeChangedRaisingHelper
        /// reads their values.
        /// </summary>
        public ParametericFilterViewModel()
        {
        }

        public ParametericFilterViewModel(IParameter<float> frequency,
            IParameter<float> boost,
            IParameter<float> q,
            IParameter<FilterType> type,
            Action<IParametricFilter, FilterType> actionOnTypeChanged)
        {
            Frequency = frequency;
            Boost = boost;
            Slope = q;

            Type = new ParameterViewModel<FilterType>((x, y) => actionOnTypeChanged(this, y));
        }

        protected void OnTypeChangedRaisingHelper(FilterType type)
        {
            // Reads Value from all four parameters at raise time, so the event args carry the
            // state at that moment.
            if (null != FilterChanged)
                FilterChanged(this, new AudioFilterChangedEventArgs<float>(Frequency.Value, Boost.Value, Slope.Value, Type.Value));
        }
    }
}
