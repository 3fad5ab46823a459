/*
 * A settable value holder that runs a callback on every assignment. Setting Value raises
 * ValueChanging, stores the value and calls the constructor's action with it. It then raises
 * ValueChanged and PropertyChanged. Each event reaches typed handlers first, then the handlers
 * attached through the object-typed interface.
 */
using System;
using Caliburn.Micro;
using System.Windows;

namespace MelviLix.Audio.Components.ViewModels
{
   public class RemotableComponent<T> : PropertyChangedBase, IRemotableComponent<T>
    {
        private T m_RemotableState;
        public T Value{
            get { return m_RemotableState; }
            // There is no equality check or reentrancy guard. Every assignment, even of the same
            // value, runs the action and all events, and setting Value from a handler or from the
            // action recurses.
            set {
                var oldvalue = m_RemotableState;
                OnRemoteStateChanging(new RoutedPropertyChangedEventArgs<T>(m_RemotableState, value));
                m_RemotableState = value;
                
                // The action sees the new value before any ValueChanged handler runs; a null
                // action is skipped.
                if (m_actionToExecute != null) m_actionToExecute(value);
                OnRemoteStateChanged(new RoutedPropertyChangedEventArgs<T>(oldvalue, m_RemotableState));
                NotifyOfPropertyChange(() => Value);
            }
        }



        /// <summary>
        /// Hold the handlers added through the explicit IRemotableComponent events.
        /// </summary>
        private EventHandler<RoutedPropertyChangedEventArgs<object>> m_ExplicitRemoteChanged;
        private EventHandler<RoutedPropertyChangedEventArgs<object>> m_ExplicitRemoteChanging;
        private Action<T> m_actionToExecute;

        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanged;
        public event EventHandler<RoutedPropertyChangedEventArgs<T>> ValueChanging;

        public RemotableComponent(Action<T> actionToExecute) {
            m_actionToExecute = actionToExecute;
        }
        /// <summary>
        /// Typed handlers run first, then the object-typed ones with the same old and new values
        /// boxed.
        /// </summary>
        protected virtual void OnRemoteStateChanging(RoutedPropertyChangedEventArgs<T> e) { if (this.ValueChanging != null) this.ValueChanging(this, e); if (m_ExplicitRemoteChanging != null) m_ExplicitRemoteChanging(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue)); }
        protected virtual void OnRemoteStateChanged(RoutedPropertyChangedEventArgs<T> e) { if (this.ValueChanged != null) this.ValueChanged(this, e); if (m_ExplicitRemoteChanged != null) m_ExplicitRemoteChanged(this, new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue)); }


        object IRemotableComponent.Value {
            get { return Value; }
            // Values that are not a T, including null, are ignored without any event.
            set { if (value is T) Value = (T)value; }
        }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemotableComponent.ValueChanged
        {
            add{m_ExplicitRemoteChanged += value;}
            remove { m_ExplicitRemoteChanged -= value; }
        }

        event EventHandler<RoutedPropertyChangedEventArgs<object>> IRemotableComponent.ValueChanging
        {
            add { m_ExplicitRemoteChanging += value; }
            remove { m_ExplicitRemoteChanging -= value; }
        }
    }
}
