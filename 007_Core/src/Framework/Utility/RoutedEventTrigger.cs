/*
 * Interactivity trigger that runs its actions when a chosen WPF routed event reaches the attached
 * element, or the element of the behavior it is attached to. RoutedEvent must be set before
 * attachment, since the handler is added only in OnAttached.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace Core.Framework.Utility
{
    public class RoutedEventTrigger : EventTriggerBase<DependencyObject>
    {
        private RoutedEvent _routedEvent;

        public RoutedEvent RoutedEvent
        {
            get { return _routedEvent; }
            set { _routedEvent = value; }
        }

        public RoutedEventTrigger()
        {
            
        }

        protected override void OnAttached()
        {
            Behavior behavior = base.AssociatedObject as Behavior;
            FrameworkElement associatedElement = base.AssociatedObject as FrameworkElement;
            
            if (behavior != null)
            {
                // Inside a behavior the trigger's own host is not an element, so the behavior's
                // associated object is used instead.
                associatedElement = ((IAttachedObject)behavior).AssociatedObject as FrameworkElement;
            }

            if (associatedElement == null)
            {
                throw new ArgumentException("Routed Event trigger can only be associated to framework elements");
            }

            if (RoutedEvent != null)
            {
                // Added without handledEventsToo, so events already marked handled by an inner
                // element do not fire the trigger.
                associatedElement.AddHandler(RoutedEvent, new RoutedEventHandler(OnRoutedEvent));
            }
        }

        private void OnRoutedEvent(object sender, RoutedEventArgs args)
        {
            // OnEvent runs the trigger's actions, passing these event args along.
            base.OnEvent(args);
        }

        protected override string GetEventName()
        {
            return RoutedEvent.Name;
        }
    }

}
