// Stand-in for System.Windows.Interactivity (Blend SDK): attachable triggers, trigger actions, behaviors and Interaction.GetTriggers.
using System.Collections.ObjectModel;
using System.Reflection;

namespace System.Windows.Interactivity
{
    public interface IAttachedObject
    {
        DependencyObject AssociatedObject { get; }
        void Attach(DependencyObject dependencyObject);
        void Detach();
    }

    public abstract class Behavior : DependencyObject, IAttachedObject
    {
        private DependencyObject m_associatedObject;

        DependencyObject IAttachedObject.AssociatedObject => m_associatedObject;

        /// <summary>
        /// Attach replaces any earlier element without a check, and this stub has no OnAttached
        /// hook. Blend's Behavior throws InvalidOperationException when attached to a second
        /// element, and calls OnAttached.
        /// </summary>
        public void Attach(DependencyObject dependencyObject) { m_associatedObject = dependencyObject; }

        public void Detach() { m_associatedObject = null; }
    }

    public abstract class TriggerAction : DependencyObject, IAttachedObject
    {
        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject) { AssociatedObject = dependencyObject; }

        public void Detach() { AssociatedObject = null; }

        protected abstract void Invoke(object parameter);

        /// <summary>
        /// Invokes unconditionally; Blend's TriggerAction skips Invoke when its IsEnabled property
        /// is false, a property this stub lacks.
        /// </summary>
        internal void CallInvoke(object parameter) { Invoke(parameter); }
    }

    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>A trigger's actions; an action added to an attached trigger is attached to the trigger's element.</summary>
    public class TriggerActionCollection : Collection<TriggerAction>
    {
        private readonly TriggerBase m_owner;

        internal TriggerActionCollection(TriggerBase owner) { m_owner = owner; }

        protected override void InsertItem(int index, TriggerAction item)
        {
            base.InsertItem(index, item);
            if (m_owner.AssociatedObject != null) item.Attach(m_owner.AssociatedObject);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public abstract class TriggerBase : DependencyObject, IAttachedObject
    {
        protected TriggerBase() { Actions = new TriggerActionCollection(this); }

        public TriggerActionCollection Actions { get; }

        public DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            foreach (var action in Actions) action.Attach(dependencyObject);
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            foreach (var action in Actions) action.Detach();
            AssociatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        /// <summary>Runs every action of this trigger with the given parameter.</summary>
        protected void InvokeActions(object parameter)
        {
            foreach (var action in Actions) action.CallInvoke(parameter);
        }
    }

    public abstract class TriggerBase<T> : TriggerBase where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>Fires its actions when the named CLR event of the element is raised.</summary>
    public abstract class EventTriggerBase : TriggerBase
    {
        private Delegate m_handler;
        private EventInfo m_event;

        protected abstract string GetEventName();

        protected virtual void OnEvent(EventArgs eventArgs) { InvokeActions(eventArgs); }

        protected override void OnAttached()
        {
            m_event = base.AssociatedObject.GetType().GetEvent(GetEventName());
            // A name matching no event leaves the trigger silently unhooked here; Blend's
            // EventTriggerBase throws ArgumentException.
            if (m_event == null) return;
            var handler = (EventHandler)((s, e) => OnEvent(e));
            m_handler = Delegate.CreateDelegate(m_event.EventHandlerType, handler.Target, handler.Method);
            m_event.AddEventHandler(base.AssociatedObject, m_handler);
        }

        protected override void OnDetaching()
        {
            m_event?.RemoveEventHandler(base.AssociatedObject, m_handler);
        }
    }

    public abstract class EventTriggerBase<T> : EventTriggerBase where T : class
    {
        protected new T AssociatedObject => base.AssociatedObject as T;
    }

    /// <summary>An element's triggers; a trigger added is attached to the element.</summary>
    public sealed class TriggerCollection : Collection<TriggerBase>
    {
        private readonly DependencyObject m_owner;

        internal TriggerCollection(DependencyObject owner) { m_owner = owner; }

        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            item.Attach(m_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The element's trigger collection, made on first call.</summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }
}
