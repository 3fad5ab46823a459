/*
 * Wraps an Action as a Caliburn.Micro IResult so it can be yielded from a coroutine. Execute runs
 * the action inline, or on a BackgroundWorker thread when async work was requested. In both cases
 * success ends in OnCompleted, which raises Completed so the coroutine continues. A worker error
 * is passed on in the Completed arguments and skips the completion step. The generic class follows
 * the same path without a completion action.
 */
using System;
using Caliburn.Micro;
using System.ComponentModel;

namespace Core.Framework
{
    public class GenericAsyncCoroutine : IResult
    {
        private BackgroundWorker m_bw;
        private System.Action m_method;
        /// <summary>
        /// Optional; it runs before Completed is raised, and only when the action succeeded.
        /// </summary>
        private System.Action m_completeMethod;
        /// <summary>
        /// False by default, so the one-argument constructor runs the action synchronously on the
        /// caller's thread.
        /// </summary>
        private bool m_canWorkAsync = false;

        public GenericAsyncCoroutine(System.Action ActionMethod)
        {
            this.m_method = ActionMethod;
            this.m_bw = new BackgroundWorker();
        }

        public GenericAsyncCoroutine(System.Action ActionMethod, bool CanWorkAsync)
        {
            this.m_method = ActionMethod;
            this.m_canWorkAsync = CanWorkAsync;
            this.m_bw = new BackgroundWorker();
        }

        public GenericAsyncCoroutine(System.Action ActionMethod, bool CanWorkAsync, System.Action ActionOnCompleted)
        {
            this.m_method = ActionMethod;
            this.m_canWorkAsync = CanWorkAsync;
            this.m_completeMethod = ActionOnCompleted;
            this.m_bw = new BackgroundWorker();
        }

        #region IResult Members
        public event EventHandler<ResultCompletionEventArgs> Completed;


        public void Execute(ActionExecutionContext context)
        {
            if (m_canWorkAsync)
            {
                m_bw.DoWork += (sender, e) =>
                {
                    m_method();
                };

                // BackgroundWorker raises RunWorkerCompleted back on the starting thread when that
                // thread has a synchronization context, such as the UI thread, so OnCompleted and
                // the completion action run there.
                m_bw.RunWorkerCompleted += (sender, e) =>
                {
                    // An exception thrown by the action arrives here as e.Error; Completed carries
                    // it, and the completion action is not run.
                    if (e.Error != null)
                    {
                        if (Completed != null)
                            Completed(this, new ResultCompletionEventArgs { Error = e.Error });
                        return;
                    }
                    OnCompleted();
                };

                m_bw.RunWorkerAsync();

            }
            else
            {
                // On the inline path an exception from the action propagates out of Execute, and
                // Completed is not raised.
                m_method();
                OnCompleted();
            }
        }

        #endregion

        /// <summary>
        /// The completion action runs first, so its effects are in place by the time the coroutine
        /// resumes on Completed.
        /// </summary>
        protected virtual void OnCompleted()
        {
            if (m_completeMethod != null)
                m_completeMethod();

            if (Completed != null)
            {
                Completed(this, new ResultCompletionEventArgs());
            }
        }
    }

    /// <summary>
    /// Same execution path as the non-generic class, but with no completion action to run before
    /// Completed.
    /// </summary>
    public class GenericAsyncCoroutine<T> : IResult<T>
    {
        private BackgroundWorker m_bw;
        private System.Action m_method;
        private bool m_canWorkAsync = false;

        public GenericAsyncCoroutine(System.Action ActionMethod)
        {
            this.m_method = ActionMethod;
            this.m_bw = new BackgroundWorker();
        }

        public GenericAsyncCoroutine(System.Action ActionMethod, bool CanWorkAsync)
        {
            this.m_method = ActionMethod;
            this.m_canWorkAsync = CanWorkAsync;
            this.m_bw = new BackgroundWorker();
        }
        #region IResult Members
        public event EventHandler<ResultCompletionEventArgs> Completed;


        public void Execute(ActionExecutionContext context)
        {

            if (m_canWorkAsync)
            {
                m_bw.DoWork += (sender, e) =>
                {
                    m_method();
                };

                m_bw.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error != null)
                    {
                        if (Completed != null)
                            Completed(this, new ResultCompletionEventArgs { Error = e.Error });
                        return;
                    }
                    OnCompleted();
                };

                m_bw.RunWorkerAsync();

            }
            else
            {
                m_method();
                OnCompleted();
            }
        }

        #endregion

        protected virtual void OnCompleted()
        {
            if (Completed != null)
            {
                Completed(this, new ResultCompletionEventArgs());
            }
        }

        #region IResult<T> Members

        public T Result
        {
            get { throw new NotImplementedException(); }
        }


        #endregion
    }
}
