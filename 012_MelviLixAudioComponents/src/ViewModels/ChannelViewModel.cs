/*
 * Caliburn.Micro view model for a channel that raises property-change notifications and routed
 * old/new value events when selection, volume or polarity change. IsSelected and Volume ignore an
 * assignment of the current value, while Polarity notifies on every assignment. Subclasses can
 * override Volume and the On... methods and reach the backing volume through the protected field.
 * Update re-raises notifications for four properties so bindings refresh without any assignment.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;

namespace MelviLix.Audio.Components.ViewModels
{
    public class ChannelViewModel : PropertyChangedBase, IChannel
    {
        private List<IFilter> m_filters;

        public IList<IFilter> Filters
        {
            get { return m_filters; }
            set
            {
                // The setter copies the incoming sequence into a new list; a null value makes the
                // List constructor throw.
                m_filters = new List<IFilter>(value);
                NotifyOfPropertyChange(() => Filters);
            }
        }

        private bool m_isSelected;

        public string Name
        {
            get { return m_name; }
            set
            {
                m_name = value;
                NotifyOfPropertyChange(() => Name);
            }
        }

        public bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                if (m_isSelected == value) 
                    return;

                var oldValue = m_isSelected;
                m_isSelected = value;
                // Bindings are notified before SelectionChanged handlers run; Volume does these
                // two steps in the opposite order.
                NotifyOfPropertyChange(() => IsSelected);
                OnSeletionChanged(oldValue, value);
            }
        }

        public virtual double Volume
        {
            get { return m_volume; }
            set
            {
                if (m_volume == value)
                    return;

                var oldValue = m_volume;
                m_volume = value;
                OnVolumeChanged(oldValue, value);
                NotifyOfPropertyChange(() => Volume);
            }
        }
        
        public bool Polarity
        {
            get { return m_polarity; }
            set
            {
                // No equality check: assigning the same value still raises PolarityChanged, with
                // equal old and new values.
                var oldValue = m_polarity;
                m_polarity = value;
                OnPolarityChanged(oldValue, value);
                NotifyOfPropertyChange(() => Polarity);                
            }
        }

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> SelectionChanged;

        public event EventHandler<RoutedPropertyChangedEventArgs<double>> VolumeChanged;

        public event EventHandler<RoutedPropertyChangedEventArgs<bool>> PolarityChanged;

        private string m_name;
        protected double m_volume;
        private bool m_polarity;
        private bool m_IsEnabled;

        public virtual void Update()
        {
            // Filters and IsEnabled are not re-notified here.
            NotifyOfPropertyChange(() => IsSelected);
            NotifyOfPropertyChange(() => Name);
            NotifyOfPropertyChange(() => Volume);
            NotifyOfPropertyChange(() => Polarity);
        }

        protected virtual void OnSeletionChanged(bool oldValue, bool newValue)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invocation.
            var handler = SelectionChanged;
            if (handler != null)
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        protected virtual void OnVolumeChanged(double oldValue, double newValue)
        {
            var handler = VolumeChanged;
            if (handler != null)
                handler(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue));
        }

        protected virtual void OnPolarityChanged(bool oldValue, bool newValue)
        {
            var handler = PolarityChanged;
            if (handler != null)
                handler(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
        }

        public bool IsEnabled
        {
            get
            {
                return m_IsEnabled;
            }
            set
            {
                // Notifies on every assignment, even when the value is unchanged.
                m_IsEnabled = value;
                NotifyOfPropertyChange(() => this.IsEnabled);
            }
        }
        
    }
}
