/*
 * Parametric filter view model built from three SigmaParameterViewModels (frequency, boost and Q),
 * a type parameter that reports changes through a callback, and a filter calculation strategy. The
 * constructor wires these together, has the strategy compute the filter module once and fills the
 * list of selectable filter types. Linking here is bookkeeping only: it records partners and
 * updates the IsLinked and IsSomeOneLinedWhitMe flags without touching the parameters.
 */
using System;
using System.Collections.Generic;
using MelviLix.Audio.Components.ViewModels;
using Caliburn.Micro;
using MelviLix.Audio.Components;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
    public class SigmaParametricFilterViewModel : ParametericFilterViewModel, ILinkable<SigmaParametricFilterViewModel>
    {
        private List<SigmaParametricFilterViewModel> m_LinkedEntities = new List<SigmaParametricFilterViewModel>();
        /// <summary>
        /// Gets the strategy from the Caliburn.Micro IoC container; the other constructor lets a
        /// caller pass one in.
        /// </summary>
        public SigmaParametricFilterViewModel(SigmaParameterViewModel freq, SigmaParameterViewModel boost, SigmaParameterViewModel q,  Action<IParametricFilter,FilterType> actionOnTypeChanged)
            : this(freq, boost, q, actionOnTypeChanged, IoC.Get<IFilterCalcuationProvider>())
        {

        }

        public SigmaParametricFilterViewModel(SigmaParameterViewModel freq, SigmaParameterViewModel boost, SigmaParameterViewModel q, Action<IParametricFilter, FilterType> actionOnTypeChanged, IFilterCalcuationProvider calculationProvider)
        {
            // The order is frequency, boost, Q, which makes them indices 0, 1 and 2 in
            // FilterParameters.
            this.FilterParameters = new List<SigmaParameterViewModel>();
            this.FilterParameters.Add(freq);
            this.FilterParameters.Add(boost);
            this.FilterParameters.Add(q);
            Frequency = freq;
            Boost = boost;
            Slope = q;
            // The callback receives this filter and the lambda's second argument as the new type.
            Type = new ParameterViewModel<FilterType>((x, y) => actionOnTypeChanged(this, y));
            // The strategy comes from the calculationProvider
            // argument.
            this.CalculationStrategy = calculationProvider;
            // Precision is set before the first calculation, which runs only after Frequency,
            // Boost, Slope and Type are assigned, because the strategy is handed this filter.
            this.CalculationStrategy.Precision = 1024;
            this.CalculationStrategy.CalculateFilterModule(this);
            this.AvailableTypes = new BindableCollection<FilterType>();
            this.AvailableTypes.Add(FilterType.FLAT);
            this.AvailableTypes.Add(FilterType.BELL);
            this.AvailableTypes.Add(FilterType.LOW_SHELF);
            this.AvailableTypes.Add(FilterType.HIGH_SHELF);
            this.AvailableTypes.Add(FilterType.PASS);
            this.AvailableTypes.Add(FilterType.NOTCH);
            this.AvailableTypes.Add(FilterType.CUT);
        }


        public List<SigmaParameterViewModel> FilterParameters
        {
            get;
            private set;
        }

        public BindableCollection<FilterType> AvailableTypes
        {
            get;
            private set;
        }


        public void LinkWith(SigmaParametricFilterViewModel objectToLink)
        {
            m_LinkedEntities.Add(objectToLink);
            objectToLink.IsLinked = true;

            m_IsSomeOneLinedWhitMe = true;
            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }

        /// <summary>
        /// The notification is raised on every call, but the flag clears only once the list is
        /// empty; an object not in the list still has its IsLinked set to false.
        /// </summary>
        public void Unlink(SigmaParametricFilterViewModel objectToLink)
        {
            m_LinkedEntities.Remove(objectToLink);
            objectToLink.IsLinked = false;

            if (m_LinkedEntities.Count == 0)
                m_IsSomeOneLinedWhitMe = false;


            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }

        public void UnlinkAll()
        {
            m_LinkedEntities.ForEach(x => x.IsLinked = false);
            m_LinkedEntities.Clear();
            m_IsSomeOneLinedWhitMe = false;

            NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
        }


        public IList<SigmaParametricFilterViewModel> LinkedEntities
        {
            get { return m_LinkedEntities; }
        }

        private bool m_IsLinked = false;
        /// <summary>
        /// Set on this filter by the partner that holds it in its list; the setter notifies even
        /// when the value does not change.
        /// </summary>
        public bool IsLinked
        {
            get
            {
                return m_IsLinked;
            }
            set
            {
                m_IsLinked = value;
                NotifyOfPropertyChange(() => IsLinked);
            }
        }

        private bool m_IsSomeOneLinedWhitMe = false;
        public bool IsSomeOneLinedWhitMe
        {
            get
            {
                return m_IsSomeOneLinedWhitMe;
            }
        }
    }

}
