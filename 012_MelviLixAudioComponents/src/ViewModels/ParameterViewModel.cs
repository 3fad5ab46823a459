/*
 * A bindable bounded parameter that mirrors every assignment onto its linked parameters. Setting
 * Value raises ValueChanging, stores the value and pushes it to each linked parameter's setter. It
 * then runs the constructor's change action and raises ValueChanged and PropertyChanged. Flags for
 * each property stop endless loops when parameters link to each other. UpdateValue is the quiet
 * path that skips links and the action. Links are one-way, and LinkWith marks the target as
 * linked.
 */
using System;
using System.Collections.Generic;
using MelviLix.Audio.Components;
using Caliburn.Micro;
using System.Windows;
using Core.Framework.Services.Device;

namespace MelviLix.Audio.Components.ViewModels
{
    public class ParameterViewModel<T> : PropertyChangedBase, IParameter<T>
        where T: IComparable
    {
        /// <summary>
        /// Called with this parameter and the new value from OnValueChanged, before the
        /// ValueChanged handlers. It is null with the parameterless constructor, so then only the
        /// event fires.
        /// </summary>
        protected Action<IParameter,T> m_ActionOnChange;
        public ParameterViewModel() { }
        public ParameterViewModel(Action<IParameter, T> actionOnValueChanged) { m_ActionOnChange = actionOnValueChanged; }
        private T m_Value;
        /// <summary>
        /// True while this instance pushes its value to linked parameters; any Value assignment
        /// arriving then is dropped entirely, with no events.
        /// </summary>
        private bool m_IsSettingValue;

        public T Value
        {
            get { return m_Value; }
            set
            {
                // Cycle guard: if A and B link to each other, A.Value = 3 sets B.Value = 3, and
                // B's push back to A returns here, so each side runs its action and events once.
                if (m_IsSettingValue) return;
                var actualValue = m_Value;
                // There is no equality check, so assigning the current value still raises every
                // event, runs the action and pushes to the links.
                OnValueChanging(actualValue, value);
               
                  m_Value = value;
              
                  // The value is pushed to each linked parameter through its setter, so their own
                  // linked lists and actions run too; a parameter already pushing its value ignores
                  // assignments that come back to it.
                  m_IsSettingValue = true;
                  // The cast picks the typed Value. Linked parameters finish their own events
                  // before this one's action and ValueChanged. If a linked setter throws, the rest
                  // of the list and these events are skipped, though m_Value has already changed.
                  try { m_LinkedEntities.ForEach(x => ((IRemotableComponent<T>)x).Value = value); }
                  finally { m_IsSettingValue = false; }
                  // Resolves to the T overload, which runs m_ActionOnChange and then ValueChanged.
                  OnValueChanged(actualValue,m_Value);
                NotifyOfPropertyChange(() => Value);
               
            }
        }

        //update value without executing the change action
        public void UpdateValue(T value)
        {
            // Skips ValueChanging, the guard and the linked parameters, so linked parameters keep
            // their old values; only ValueChanged and PropertyChanged fire.
            var actualValue = m_Value;
            m_Value = value;
            OnValueChangedWhitoutActionOnChange(actualValue, value); 
            NotifyOfPropertyChange(() => Value);
        }

        #region min/max
        private T m_Max;
        private bool m_IsSettingMax;
        public T Maximum
        {
            get { return m_Max; }
            set
            {
                // Bounds propagate like Value, each with its own flag, but raise no changing or
                // changed events. This setter does not clamp Value into the range.
                if (m_IsSettingMax) return;
                m_Max = value;
                m_IsSettingMax = true;
                try { m_LinkedEntities.ForEach(x => x.Maximum = value); }
                finally { m_IsSettingMax = false; }
                NotifyOfPropertyChange(()=>Maximum);
            }
        }

        private T m_Min;
        private bool m_IsSettingMin;
        public T Minimum
        {
            get { return m_Min; }
            set {
                if (m_IsSettingMin) return;
                m_Min = value;
                m_IsSettingMin = true;
                try { m_LinkedEntities.ForEach(x => x.Minimum = value); }
                finally { m_IsSettingMin = false; }
                NotifyOfPropertyChange(()=>Minimum); 
            }
        }
        #endregion
        /// <summary>
        /// Generic value change event
        /// </summary>
        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanged;

        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanging;
        protected virtual void OnValueChanged(T oldValue, T newValue){
            // The delegate is copied before the action runs, so handlers added by the action are
            // not called for this change.
            var handler = ValueChanged;
            if (m_ActionOnChange != null)
            {
                m_ActionOnChange(this, newValue);
            }
            if (handler!=null) handler(this, new RoutedPropertyChangedEventArgs<T>(oldValue, newValue));
        }

        protected virtual void OnValueChangedWhitoutActionOnChange(T oldValue, T newValue)
        {
           var handler = ValueChanged;
            
            if (handler != null) handler(this, new RoutedPropertyChangedEventArgs<T>(oldValue, newValue));
        }

        protected virtual void OnValueChanging(T oldValue, T newValue)
        {
            var handler = ValueChanging;

             if (handler != null) handler(this, new RoutedPropertyChangedEventArgs<T>(oldValue, newValue));
        }


        /// <summary>
        /// These object overloads invoke handlers attached through the IRemotableComponent
        /// interface events.
        /// </summary>
        protected virtual void OnValueChanged(object oldValue, object newValue)
        {
            var handler = m_ExplicitValueChanged;
            if (handler != null) handler(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }

        protected virtual void OnValueChanging(object oldValue, object newValue)
        {
            var handler = m_ExplicitValueChanging;
            if (handler != null) handler(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }

        /// <summary>
        /// A valid value goes through the full typed setter. A non-T object throws
        /// InvalidCastException, and null throws when T is a value type.
        /// </summary>
        object IRemotableComponent.Value {
            get { return Value; }
            set {Value = (T)value; }
        }

        object IParameter.Maximum {
            get { return Maximum; }
            set { Maximum = (T)value;}
        }

        object IParameter.Minimum {
            get { return Minimum;}
            set { Minimum = (T)value; }
        }

        /// <summary>
        /// Backing delegates for the object-typed interface events, kept apart from the typed
        /// ValueChanged and ValueChanging.
        /// </summary>
        private EventHandler<RoutedPropertyChangedEventArgs<object>>  m_ExplicitValueChanged;
        private EventHandler<RoutedPropertyChangedEventArgs<object>> m_ExplicitValueChanging;
        
        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemotableComponent.ValueChanged
        {
            add { m_ExplicitValueChanged += value; }
            remove { m_ExplicitValueChanged -= value; }   
        }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemotableComponent.ValueChanging
        {
            add { m_ExplicitValueChanging += value; }
            remove { m_ExplicitValueChanging -= value; }
        }

        /// <summary>
        /// Parameters that receive this one's Value, Maximum and Minimum; a link runs both ways
        /// only if the target also links back.
        /// </summary>
        private List<IParameter<T>> m_LinkedEntities = new List<IParameter<T>>();
        /// <summary>
        /// add an entity to linked entity list
        /// </summary>
        public void LinkWith(IParameter<T> objectToLink)
        {
            // No duplicate check: linking the same target twice pushes each change to it twice,
            // because its guard clears between the two pushes.
            m_LinkedEntities.Add(objectToLink);
            objectToLink.IsLinked = true;
          
        }

        public void Unlink(IParameter<T> objectToLink)
        {
            // List.Remove drops only the first matching entry, and the target's IsLinked is set to
            // false either way.
            m_LinkedEntities.Remove(objectToLink);
            objectToLink.IsLinked = false;
        }


        //remove all links
        public void UnlinkAll() {
            // Targets are marked unlinked before the list is emptied.
            m_LinkedEntities.ForEach(x=> x.IsLinked = false);
            m_LinkedEntities.Clear();
        }

        public IList<IParameter<T>> LinkedEntities
        {
            // Returns the live list, so adding or removing through it bypasses the IsLinked
            // updates made by LinkWith and Unlink.
            get { return m_LinkedEntities; }
          
        }

        private bool m_IsLinked;
        /// <summary>
        /// Set on the target by LinkWith, Unlink and UnlinkAll. It tells whether something links to
        /// this parameter, not whether this parameter has links.
        /// </summary>
        public bool IsLinked
        {
            get { return m_IsLinked; }
            set
            {
                m_IsLinked = value;
                NotifyOfPropertyChange(()=>IsLinked);
            }
        }

        private bool m_IsSomeOneLinedWhitMe;
        public bool IsSomeOneLinedWhitMe
        {
            get { return m_IsSomeOneLinedWhitMe; }
        }
    }
}
