/*
 * Presents an audio filter as three SigmaParameterViewModel objects for frequency, boost and Q,
 * and keeps the filter type in the frequency parameter's Type field. The Freq, Boost, Q and Type
 * setters write into those parameters and mark the filter changed. They then copy the new value
 * onto every linked filter, whose own setters forward it to their linked filters in turn. Changes
 * made directly on the parameters come back through their ValueChanged and TypeChanged events,
 * which mark the filter changed, call OnFilterChanged and raise the matching property
 * notification. LinkWith, Unlink and UnlinkAll keep the link list and the two link flags in step.
 */
using System;
using System.Collections.Generic;
using MelviLix.Audio.Components.ViewModels;
using MelviLix.Audio.Components;
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;

namespace MelviLix.Devices.BRD28K.Audio.Components.ViewModels
{
	public class SigmaFilterViewModel : FilterViewModel, ILinkable<SigmaFilterViewModel>
	{
		/// <summary>
		/// Optional callback that receives this filter and its new type after each Type assignment;
		/// it stays null when a constructor without the callback argument is used.
		/// </summary>
		private Action<IFilter, FilterType> m_ActionOnTypeChanged;

		private bool m_IsLinked = false;
		/// <summary>
		/// True from the first LinkWith until Unlink empties the list or UnlinkAll runs; exposed
		/// read-only as IsSomeOneLinedWhitMe.
		/// </summary>
		private bool m_IsSomeOneLinedWhitMe = false;

		protected void ActionOnTypeChangedRaisingHelper(FilterType type)
		{
			// The delegate is copied to a local before the null check so the test and the call use
			// the same reference; when no callback was supplied nothing happens.
			Action<IFilter, FilterType> handler = m_ActionOnTypeChanged;
			if (handler != null) handler(this, type);
		}

		/// <summary>
		/// Holds the three parameters in the order frequency, boost, Q in every constructor.
		/// </summary>
		private List<SigmaParameterViewModel> m_FilterParameters;
		public List<SigmaParameterViewModel> FilterParameters
		{
			get { return m_FilterParameters; }
			private set { m_FilterParameters = value; }
		}

		private SigmaParameterViewModel m_ParamFrequency;
		public SigmaParameterViewModel ParamFrequency
		{
			get { return m_ParamFrequency; }
			private set { m_ParamFrequency = value; }
		}

		private SigmaParameterViewModel m_ParamBoost;
		public SigmaParameterViewModel ParamBoost
		{
			get { return m_ParamBoost; }
			private set { m_ParamBoost = value; }
		}

		private SigmaParameterViewModel m_ParamQ;
		public SigmaParameterViewModel ParamQ
		{
			get { return m_ParamQ; }
			private set { m_ParamQ = value; }
		}

		/// <summary>
		/// Each constructor fills it with the same seven FilterType values in the same order; a
		/// BindableCollection lets a bound view see changes.
		/// </summary>
		private BindableCollection<FilterType> m_AvailableTypes;
		public BindableCollection<FilterType> AvailableTypes
		{
			get { return m_AvailableTypes; }
			private set { m_AvailableTypes = value; }
		}

		public override float Boost
		{
			get { return (float)ParamBoost.Value; }
			set
			{
				float oldBoot = ParamBoost.Value;

				// Clamps into the parameter's range: with Minimum -15 and Maximum 15, setting 20
				// stores 15 and setting -30 stores -15.
				float effectiveValue = value;
                if (effectiveValue > ParamBoost.Maximum) effectiveValue = ParamBoost.Maximum;
                else if (effectiveValue < ParamBoost.Minimum) effectiveValue = ParamBoost.Minimum;

				// OnBoostChanged receives the requested value, not the clamped one, so in the
				// example above it is told 20 while 15 is stored; the Q setter passes the clamped
				// value instead.
				OnBoostChanged(oldBoot, value);
				IsChanged = true;

				ParamBoost.Value = effectiveValue;

				// Linked filters get the stored, clamped value through their own Boost setter,
				// which clamps again against their own limits and forwards it to their own links.
				m_LinkedEntities.ForEach(x => x.Boost = ParamBoost.Value);
			}
		}

		public override float Freq
		{
			get { return (float)ParamFrequency.Value; }
			set
			{
				// There is no clamping here: any value, including one outside the parameter's
				// Minimum and Maximum, is stored as given and passed on to linked filters.
				float oldFreq = (float)ParamFrequency.Value;
				OnFrequencyChanged(oldFreq, value);

				ParamFrequency.Value = value;
                
				IsChanged = true;
				m_LinkedEntities.ForEach(x => x.Freq = ParamFrequency.Value);
			}
		}

		public override float Q
		{
			get { return (float)ParamQ.Value; }
			set 
			{
				float oldQ = (float)ParamQ.Value;

				float effectiveValue = value;
				// Same clamping as Boost, but OnQChanged below is given the clamped value.
				if (effectiveValue > ParamQ.Maximum) effectiveValue = ParamQ.Maximum;
				else if (effectiveValue < ParamQ.Minimum) effectiveValue = ParamQ.Minimum;

				OnQChanged(oldQ, effectiveValue);
				
				IsChanged = true;

				ParamQ.Value = effectiveValue;

				m_LinkedEntities.ForEach(x => x.Q = ParamQ.Value);	
			}
		}

		public override int Type
		{
			// The filter type is stored on the frequency parameter, so replacing or sharing that
			// parameter object changes what Type returns.
			get { return (int)ParamFrequency.Type; }
			set
			{
				int oldValue;
				int effectiveValue = value;												
				oldValue = (int)ParamFrequency.Type;
 
                OnTypeChanged(oldValue, effectiveValue);
                IsChanged = true;

                // Assigning the parameter's Type raises its TypeChanged on every assignment, even
                // for an equal value. That runs ParamFrequency_TypeChanged (IsChanged,
                // OnFilterChanged, Type notification) before the callback below.
                ParamFrequency.Type = effectiveValue;
                ActionOnTypeChangedRaisingHelper((FilterType)effectiveValue);
                                
				// No range check is made: the raw int is forwarded to linked filters as it is.
				m_LinkedEntities.ForEach(x => x.Type = effectiveValue);
			}
		}

		/// <summary>
		/// Creates its own three parameters, and the type-change callback stays null.
		/// </summary>
		public SigmaFilterViewModel()
		{
			ParamFrequency = new SigmaParameterViewModel();
			ParamBoost = new SigmaParameterViewModel();
			ParamQ = new SigmaParameterViewModel();

			FilterParameters = new List<SigmaParameterViewModel>();
			FilterParameters.Add(ParamFrequency);
			FilterParameters.Add(ParamBoost);
			FilterParameters.Add(ParamQ);

			ParamFrequency.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamFrequency_ValueChanged);
			ParamBoost.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamBoost_ValueChanged);
			ParamQ.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamQ_ValueChanged);

			ParamFrequency.TypeChanged += new EventHandler<RoutedPropertyChangedEventArgs<int>>(ParamFrequency_TypeChanged);

			// Called with the same argument in every constructor, after the parameters are
			// assigned and subscribed.
			this.CalculateFilterModule(1024.0);

			AvailableTypes = new BindableCollection<FilterType>();
			AvailableTypes.Add(FilterType.SHELVING);
			AvailableTypes.Add(FilterType.BASS_TREBLE);
			AvailableTypes.Add(FilterType.PARAMETRIC_MIDDLE);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_1);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_2);
			AvailableTypes.Add(FilterType.ALL_PASS_FIRST_ORDER);
			AvailableTypes.Add(FilterType.DIRECT_BYPASS);
		}

		/// <summary>
		/// Same setup as the parameterless constructor, plus storing the callback used by the Type
		/// setter.
		/// </summary>
		public SigmaFilterViewModel(Action<IFilter, FilterType> actionOnTypeChanged)
		{
			ParamFrequency = new SigmaParameterViewModel();
			ParamBoost = new SigmaParameterViewModel();
			ParamQ = new SigmaParameterViewModel();

			FilterParameters = new List<SigmaParameterViewModel>();
			FilterParameters.Add(ParamFrequency);
			FilterParameters.Add(ParamBoost);
			FilterParameters.Add(ParamQ);

			ParamFrequency.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamFrequency_ValueChanged);
			ParamBoost.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamBoost_ValueChanged);
			ParamQ.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamQ_ValueChanged);

			ParamFrequency.TypeChanged += new EventHandler<RoutedPropertyChangedEventArgs<int>>(ParamFrequency_TypeChanged);

			m_ActionOnTypeChanged = actionOnTypeChanged;

			this.CalculateFilterModule(1024.0);

			AvailableTypes = new BindableCollection<FilterType>();
			AvailableTypes.Add(FilterType.SHELVING);
			AvailableTypes.Add(FilterType.BASS_TREBLE);
			AvailableTypes.Add(FilterType.PARAMETRIC_MIDDLE);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_1);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_2);
			AvailableTypes.Add(FilterType.ALL_PASS_FIRST_ORDER);
			AvailableTypes.Add(FilterType.DIRECT_BYPASS);
		}

		/// <summary>
		/// Uses caller-supplied parameters, so several filters can share one parameter object and
		/// each then receives its events. A null argument makes the event subscriptions below throw
		/// NullReferenceException.
		/// </summary>
		public SigmaFilterViewModel(SigmaParameterViewModel freq, SigmaParameterViewModel boost, SigmaParameterViewModel q)
		{
			FilterParameters = new List<SigmaParameterViewModel>();
			FilterParameters.Add(freq);
			FilterParameters.Add(boost);
			FilterParameters.Add(q);

			ParamFrequency = freq;
			ParamBoost = boost;
			ParamQ = q;

			ParamFrequency.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamFrequency_ValueChanged);
			ParamBoost.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamBoost_ValueChanged);
			ParamQ.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamQ_ValueChanged);

			ParamFrequency.TypeChanged += new EventHandler<RoutedPropertyChangedEventArgs<int>>(ParamFrequency_TypeChanged);

			this.CalculateFilterModule(1024.0);

			AvailableTypes = new BindableCollection<FilterType>();
			AvailableTypes.Add(FilterType.SHELVING);
			AvailableTypes.Add(FilterType.BASS_TREBLE);
			AvailableTypes.Add(FilterType.PARAMETRIC_MIDDLE);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_1);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_2);
			AvailableTypes.Add(FilterType.ALL_PASS_FIRST_ORDER);
			AvailableTypes.Add(FilterType.DIRECT_BYPASS);
		}

		public SigmaFilterViewModel(SigmaParameterViewModel freq, SigmaParameterViewModel boost, SigmaParameterViewModel q, Action<IFilter, FilterType> actionOnTypeChanged)
		{
			FilterParameters = new List<SigmaParameterViewModel>();
			FilterParameters.Add(freq);
			FilterParameters.Add(boost);
			FilterParameters.Add(q);

			ParamFrequency = freq;
			ParamBoost = boost;
			ParamQ = q;

			ParamFrequency.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamFrequency_ValueChanged);
			ParamBoost.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamBoost_ValueChanged);
			ParamQ.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamQ_ValueChanged);

			ParamFrequency.TypeChanged += new EventHandler<RoutedPropertyChangedEventArgs<int>>(ParamFrequency_TypeChanged);

			m_ActionOnTypeChanged = actionOnTypeChanged;

			this.CalculateFilterModule(1024.0);

			AvailableTypes = new BindableCollection<FilterType>();
			AvailableTypes.Add(FilterType.SHELVING);
			AvailableTypes.Add(FilterType.BASS_TREBLE);
			AvailableTypes.Add(FilterType.PARAMETRIC_MIDDLE);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_1);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_2);
			AvailableTypes.Add(FilterType.ALL_PASS_FIRST_ORDER);
			AvailableTypes.Add(FilterType.DIRECT_BYPASS);
		}

		/// <summary>
		/// Same as the previous constructor, plus FilterColor, which only this constructor sets.
		/// </summary>
		public SigmaFilterViewModel(SigmaParameterViewModel freq, SigmaParameterViewModel boost, SigmaParameterViewModel q, Action<IFilter, FilterType> actionOnTypeChanged, Color color)
		{
			FilterParameters = new List<SigmaParameterViewModel>();
			FilterParameters.Add(freq);
			FilterParameters.Add(boost);
			FilterParameters.Add(q);

			ParamFrequency = freq;
			ParamBoost = boost;
			ParamQ = q;

			ParamFrequency.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamFrequency_ValueChanged);
			ParamBoost.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamBoost_ValueChanged);
			ParamQ.ValueChanged += new EventHandler<RoutedPropertyChangedEventArgs<float>>(ParamQ_ValueChanged);

			ParamFrequency.TypeChanged += new EventHandler<RoutedPropertyChangedEventArgs<int>>(ParamFrequency_TypeChanged);

			m_ActionOnTypeChanged = actionOnTypeChanged;

			this.CalculateFilterModule(1024.0);

			AvailableTypes = new BindableCollection<FilterType>();
			AvailableTypes.Add(FilterType.SHELVING);
			AvailableTypes.Add(FilterType.BASS_TREBLE);
			AvailableTypes.Add(FilterType.PARAMETRIC_MIDDLE);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_1);
			AvailableTypes.Add(FilterType.LINEAR_PHASE_2);
			AvailableTypes.Add(FilterType.ALL_PASS_FIRST_ORDER);
			AvailableTypes.Add(FilterType.DIRECT_BYPASS);

			FilterColor = color;
		}

		/// <summary>
		/// Only the frequency parameter's TypeChanged is subscribed, because Type is stored there;
		/// a type change on the boost or Q parameter is not observed.
		/// </summary>
		private void ParamFrequency_TypeChanged(object sender, RoutedPropertyChangedEventArgs<int> e)
		{
			IsChanged = true;
			OnFilterChanged();
			NotifyOfPropertyChange(() => Type);
		}

		/// <summary>
		/// Reacts to the Q parameter's ValueChanged event by marking the filter changed, calling
		/// OnFilterChanged and refreshing bindings on Q; the boost and frequency handlers below do
		/// the same for their properties.
		/// </summary>
		private void ParamQ_ValueChanged(object sender, RoutedPropertyChangedEventArgs<float> e)
		{
			IsChanged = true;
			OnFilterChanged();
			NotifyOfPropertyChange(() => Q);
		}

		private void ParamBoost_ValueChanged(object sender, RoutedPropertyChangedEventArgs<float> e)
		{
			IsChanged = true;
			OnFilterChanged();
			NotifyOfPropertyChange(() => Boost);
		}

		private void ParamFrequency_ValueChanged(object sender, RoutedPropertyChangedEventArgs<float> e)
		{
			IsChanged = true;
			OnFilterChanged();
			NotifyOfPropertyChange(() => Freq);
		}

		/// <summary>
		/// Adds the target to this filter's list, so later Freq, Boost, Q and Type assignments here
		/// are copied to it; the target is only flagged IsLinked and gets no link back. Linking the
		/// same filter twice adds it twice, so each change is applied to it twice.
		/// </summary>
		public void LinkWith(SigmaFilterViewModel objectToLink)
		{
			m_LinkedEntities.Add(objectToLink);

			objectToLink.IsLinked = true;
			m_IsSomeOneLinedWhitMe = true;

			NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
		}

		/// <summary>
		/// Removes the first matching entry, and the target's IsLinked is cleared even if it was
		/// not in the list or is still present from a duplicate link. The owner flag drops only
		/// once the list is empty.
		/// </summary>
		public void Unlink(SigmaFilterViewModel objectToLink)
		{
			m_LinkedEntities.Remove(objectToLink);

			objectToLink.IsLinked = false;

			if (m_LinkedEntities.Count == 0)
				m_IsSomeOneLinedWhitMe = false;

			NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
		}

		public void UnlinkAll()
		{
			// IsLinked is cleared on every linked filter before the list is emptied, because after
			// Clear they can no longer be reached from here.
			m_LinkedEntities.ForEach(x => x.IsLinked = false);
			m_LinkedEntities.Clear();
			m_IsSomeOneLinedWhitMe = false;

			NotifyOfPropertyChange(() => IsSomeOneLinedWhitMe);
		}

		private List<SigmaFilterViewModel> m_LinkedEntities = new List<SigmaFilterViewModel>();
		/// <summary>
		/// Returns the live list, not a copy; adding or removing through it skips the flag updates
		/// and notifications that LinkWith and Unlink make.
		/// </summary>
		public IList<SigmaFilterViewModel> LinkedEntities
		{
			get { return m_LinkedEntities; }
		}

		/// <summary>
		/// Set by the owning filter's link methods; raises a property notification on every
		/// assignment.
		/// </summary>
		public bool IsLinked
		{
			get { return m_IsLinked; }
			set
			{
				m_IsLinked = value;
				NotifyOfPropertyChange(() => IsLinked);
			}
		}

		/// <summary>
		/// No setter: the link methods change the field and raise this notification themselves.
		/// </summary>
		public bool IsSomeOneLinedWhitMe
		{
			get { return m_IsSomeOneLinedWhitMe; }
		}
	}
}
