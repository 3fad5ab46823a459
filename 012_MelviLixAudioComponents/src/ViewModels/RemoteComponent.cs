/*
 * A read-only mirror of remote state. Callers push a value in with Update, which stores it and
 * raises PropertyChanged for bindings.
 */
using System;
using Caliburn.Micro;
using System.Windows;
using Core.Framework.Services.Device;

namespace MelviLix.Audio.Components.ViewModels
{
    public class RemoteComponent<T> : PropertyChangedBase, IRemoteComponent<T>
    {
        /// <summary>
        /// Changed only by Update; there is no public setter.
        /// </summary>
        private T m_RemoteState;
        public T Value{
            get { return m_RemoteState; }
        }

        private EventHandler<RoutedPropertyChangedEventArgs<object>> m_ExplicitRemoteChanged;
        private EventHandler<RoutedPropertyChangedEventArgs<object>> m_ExplicitRemoteChanging;
        private Action<T> m_actionToExecute;

        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanging;

        public void Update(T value){
          // Update does not call OnRemoteStateChanging or OnRemoteStateChanged, so only
          // PropertyChanged listeners see the change. With no equality check, pushing the same
          // value notifies again.
          m_RemoteState = value;
          NotifyOfPropertyChange(() => Value);
        }
        /// <summary>
        /// These invoke only the typed events, not the handlers stored from the object-typed
        /// interface events.
        /// </summary>
        protected virtual void OnRemoteStateChanging(RoutedPropertyChangedEventArgs<T> e) { if (this.ValueChanging != null) this.ValueChanging(this, e); }
        protected virtual void OnRemoteStateChanged(RoutedPropertyChangedEventArgs<T> e) { if (this.ValueChanged != null) this.ValueChanged(this, e); }


        /// <summary>
        /// Boxes the typed value for callers using the non-generic interface.
        /// </summary>
        object IRemoteComponent.Value {
            get { return Value; }
        }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemoteComponent.ValueChanged
        {
            add{m_ExplicitRemoteChanged += value;}
            remove { m_ExplicitRemoteChanged -= value; }
        }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemoteComponent.ValueChanging
        {
            add { m_ExplicitRemoteChanging += value; }
            remove { m_ExplicitRemoteChanging -= value; }
        }
    }
}
