/*
 * Base for a session that works through queued messages one at a time, with Start left to
 * subclasses. Each Next drops the current request and hands the first remaining message to the
 * supplied action. Finish runs the completion action, and each instance gets a new SessionID.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Framework.Threading
{
    public abstract class GenericStateMachine<T, T1>
    {
        private Action<T> m_action;
        private Action m_actionToComplete;
        protected T m_Request;

        protected ICollection<T> Messages { get; set; }
        public Guid SessionID { get; private set; }

        public GenericStateMachine(Action<T> actionToExecute, Action actionToComplete)
        {
            Messages = new List<T>();
            m_action = actionToExecute;
            m_actionToComplete = actionToComplete;
            SessionID = Guid.NewGuid();
        }

        /// <summary>
        /// Removing a request that is not present leaves Messages unchanged; with no message left,
        /// First throws InvalidOperationException, so Count should be checked first.
        /// </summary>
        public virtual void Next()
        {
            Messages.Remove(m_Request);
            m_Request = Messages.First();
            Execute(m_Request);
        }

        public virtual void Finish()
        {
            m_actionToComplete();
        }

        public abstract GenericStateMachineCondition ProcessResult(T1 result);

        public int Count
        { get { return Messages.Count; } }

        protected void Execute(T message)
        {
           m_action(message);
        }

        public abstract bool Contains(Func<T, bool> Predicate);

        public abstract void Start();

        public event EventHandler Completing;
        public event EventHandler Aborting;

        /// <summary>
        /// The delegate is copied first, so an unsubscribe on another thread between the null check
        /// and the call cannot cause a NullReferenceException.
        /// </summary>
        protected virtual void OnCompleting()
        {
            var handler = Completing;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnAborting()
        {
            var handler = Aborting;
            if (handler != null) handler(this, EventArgs.Empty);
        }

    }
}
