/*
 * Runs a one-argument function on a given scheduler as soon as the job is built and returns its
 * result. Other code can hold the job at fixed points or cancel it before it starts. Pause takes a
 * monitor on a shared lock object. The task passes through empty lock blocks before and after the
 * function and the optional completion callback, so it waits at the next such point until Resume
 * releases the monitor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Framework.Services
{
    public class Job<T, TResult>
    {
        #region Private Members
        private Task<TResult> m_action;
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
        public Job(Func<T, TResult> action, TaskScheduler scheduler, T param)
        {
            this.m_synkObj = new object();
            this.m_cToken = new CancellationTokenSource();

            this.m_action = new TaskFactory(scheduler).StartNew((x) =>
            {
                // An empty lock is a checkpoint: it returns at once unless Pause holds the
                // monitor, and the function itself is never interrupted midway.
                lock (this.m_synkObj) { }
                TResult w = action((T)x);
                lock (this.m_synkObj) { }
                return w;
            }, param, m_cToken.Token);
        }

        public Job(Func<T, TResult> action, TaskScheduler scheduler, T param, Action<TResult> completed)
        {
            this.m_synkObj = new object();
            this.m_cToken = new CancellationTokenSource();

            this.m_action = new TaskFactory(scheduler).StartNew((x) =>
            {
                lock (this.m_synkObj) { }
                TResult w = action((T)x);
                lock (this.m_synkObj) { }
                completed(w);
                lock (this.m_synkObj) { }
                return w;
            }, param, m_cToken.Token);
        }

        /// <summary>
        /// Works like the constructor above, but completed may be null, and the started task is
        /// handed back through task so the caller can await it or read Result.
        /// </summary>
        public Job(Func<T, TResult> action, TaskScheduler scheduler, T param, Action<TResult> completed, out Task<TResult> task)
        {
            this.m_synkObj = new object();
            this.m_cToken = new CancellationTokenSource();

            this.m_action = new TaskFactory(scheduler).StartNew((x) =>
            {
                lock (this.m_synkObj) { }
                TResult w = action((T)x);
                lock (this.m_synkObj) { }
                if (completed != null)
                    completed(w);
                lock (this.m_synkObj) { }
                return w;
            }, param, m_cToken.Token);

            task = this.m_action;
        }
        #endregion

        #region Public Methods

        public void Pause()
        {
            if (!this.m_IsPaused)
            {
                Monitor.Enter(this.m_synkObj);
                m_IsPaused = true;
            }
        }

        /// <summary>
        /// Monitor.Exit must run on the same thread that called Pause; on any other thread it
        /// throws SynchronizationLockException and the job stays held.
        /// </summary>
        public void Resume()
        {
            if (this.m_IsPaused)
            {
                this.m_IsPaused = false;
                Monitor.Exit(this.m_synkObj);
            }

        }

        /// <summary>
        /// The delegate never checks the token, so cancelling only stops a task that has not yet
        /// started running; a task already running finishes.
        /// </summary>
        public void Cancel()
        {
            this.m_cToken.Cancel();
        }

        #endregion

    }
}
