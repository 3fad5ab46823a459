// Stand-in for Caliburn.Micro 1.x: IHandle, IEventAggregator and an EventAggregator holding subscribers weakly, delivering on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Caliburn.Micro
{
    public interface IHandle { }

    public interface IHandle<in TMessage> : IHandle
    {
        void Handle(TMessage message);
    }

    /// <summary>
    /// Caliburn.Micro's interface also has Unsubscribe, a Publish overload taking a marshaller and
    /// a settable PublicationThreadMarshaller; this stub has none, so subscribers stay until
    /// collected.
    /// </summary>
    public interface IEventAggregator
    {
        void Subscribe(object instance);
        void Publish(object message);
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly List<WeakReference> m_subscribers = new List<WeakReference>();

        public virtual void Subscribe(object instance)
        {
            if (instance == null) throw new ArgumentNullException(nameof(instance));
            lock (m_subscribers)
            {
                m_subscribers.RemoveAll(x => !x.IsAlive);
                if (m_subscribers.Any(x => ReferenceEquals(x.Target, instance))) return;
                m_subscribers.Add(new WeakReference(instance));
            }
        }

        /// <summary>Delivers the message on the UI thread (Execute.OnUIThread) to every live subscriber handling its type, before returning.</summary>
        public virtual void Publish(object message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            object[] targets;
            lock (m_subscribers)
            {
                m_subscribers.RemoveAll(x => !x.IsAlive);
                targets = m_subscribers.Select(x => x.Target).Where(x => x != null).ToArray();
            }
            var messageType = message.GetType();
            Execute.OnUIThread(() =>
            {
                foreach (var target in targets)
                {
                    foreach (var handler in target.GetType().GetInterfaces())
                    {
                        if (!handler.IsGenericType || handler.GetGenericTypeDefinition() != typeof(IHandle<>)) continue;
                        if (!handler.GetGenericArguments()[0].IsAssignableFrom(messageType)) continue;
                        try { handler.GetMethod("Handle").Invoke(target, new[] { message }); }
                        catch (TargetInvocationException e) { throw e.InnerException ?? e; }
                    }
                }
            });
        }
    }
}
