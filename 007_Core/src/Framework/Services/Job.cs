/*
 * Like Job<T, TResult>, but for an action that returns no result: it starts the action on the
 * given scheduler at construction and uses the same checkpoint-based pause and token-based cancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Framework.Services
{
    public class Job<T>
    {
        #region Private Members
        private Task m_action;
        private object m_synkObj;
        private bool m_IsPaused;
        private CancellationTokenSource m_cToken;
        #endregion

        #region Public Properties
        public TaskStatus Status
        {
            get
            {
                if (this.m_action != null)
                {
                    return this.m_action.Status;
                }
                else
                    return TaskStatus.Canceled;
            }
        }
        #endregion

        #region Constructor
        public Job(Action<T> action, TaskScheduler scheduler, T param)
        {
            this.m_synkObj = new object();
            this.m_cToken = new CancellationTokenSource();

            this.m_action = new TaskFactory(scheduler).StartNew((x) =>
            {
                // A Pause made while the task runs holds it at the checkpoint before or after the
                // action; the action itself runs without checks.
                lock (this.m_synkObj) { }
                action((T)x);
                lock (this.m_synkObj) { }
            }, param, m_cToken.Token);
        }

        public Job(Action<T> action, TaskScheduler scheduler, T param, Action completed)
        {
            this.m_synkObj = new object();
            this.m_cToken = new CancellationTokenSource();

            this.m_action = new TaskFactory(scheduler).StartNew((x) =>
            {
                lock (this.m_synkObj) { }
                action((T)x);
                lock (this.m_synkObj) { }
                // The completion callback runs after the last checkpoint, so a pause taken during
                // the action delays the callback until Resume.
                completed();
            }, param, m_cToken.Token);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// The flag makes repeated Pause calls take the monitor only once, so a single Resume fully
        /// releases it.
        /// </summary>
        public void Pause()
        {
            if (!this.m_IsPaused)
            {
                Monitor.Enter(this.m_synkObj);
                m_IsPaused = true;
            }
        }

        public void Resume()
        {
            if (this.m_IsPaused)
            {
                this.m_IsPaused = false;
                Monitor.Exit(this.m_synkObj);
            }

        }

        /// <summary>
        /// Only a task that has not yet started is cancelled; Status then reports Canceled.
        /// </summary>
        public void Cancel()
        {
            this.m_cToken.Cancel();
        }

        #endregion

    }
}
