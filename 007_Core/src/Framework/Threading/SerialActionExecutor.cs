/*
 * Runs queued actions one after another on thread-pool tasks. When the executor is idle, an action
 * starts at once and becomes m_latestTask; while one runs, later actions wait in a queue as
 * unstarted tasks. As each task ends, the Completing methods dequeue the next one, start it after
 * the previous task finishes and chain themselves onto it. An empty queue sets m_latestTask to
 * null, so the next enqueue starts fresh. The generic form passes an argument to each action.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading;

namespace Core.Framework.Threading
{
    public class SerialActionExecutor
    {
        /// <summary>
        /// Guards m_latestTask and the choice between starting and queuing, so an action enqueued
        /// while another finishes is either picked up by Completing or started directly, not lost.
        /// </summary>
        private object m_syncRoot = new object();

        private ConcurrentQueue<Task> m_tasks;
        /// <summary>
        /// Holds the running or most recently dequeued task; null means the executor is idle.
        /// </summary>
        private Task m_latestTask;

        private CancellationTokenSource m_cancToken;

        public SerialActionExecutor()
        {
            m_tasks = new ConcurrentQueue<Task>();
            m_latestTask = null;
            m_cancToken = new CancellationTokenSource();
        }

        public void EnqueueAction(Action action)
        {
            lock (m_syncRoot)
            {
                // The finally makes Completing run even when the action throws, so one failing
                // action does not stall the queue.
                if(m_latestTask == null)
                    m_latestTask = Task.Factory.StartNew(() => { try { action(); }
                    finally { Completing(); }
                    }, m_cancToken.Token);
                else
                    m_tasks.Enqueue(new Task(action));

            }
        }

        /// <summary>
        /// Runs as a continuation of a queued task, so that task has already ended and ContinueWith
        /// starts the next one almost at once.
        /// </summary>
        private void Completing(Task task)
        {
            try
            {

                lock (m_syncRoot)
                {
                    // When the queue is empty, TryDequeue writes null into m_latestTask, and that
                    // marks the executor as idle.
                    if (m_tasks.TryDequeue(out m_latestTask))
                    {
                        var next = m_latestTask;
                        task.ContinueWith(tsk =>
                                              {
                                                  next.Start();
                                                  next.ContinueWith(t => Completing(t));
                                              });
                        
                    }
                }


            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Runs inside the finally block of a directly started action, so that task is still
        /// running; chaining onto lastTask delays the next action until that task has fully ended.
        /// </summary>
        private void Completing()
        {
            try
            {

                lock (m_syncRoot)
                {
                    // Read here because TryDequeue overwrites the field.
                    var lastTask = m_latestTask;
                    if (m_tasks.TryDequeue(out m_latestTask))
                    {
                        var next = m_latestTask;
                        lastTask.ContinueWith(tsk =>
                        {
                            next.Start();
                            next.ContinueWith(t => Completing(t));
                        });

                    }
                }


            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Cancels the current token and empties the queue; an action already running is not
        /// stopped, since it does not observe the token.
        /// </summary>
        public void Cancel()
        {
            lock (m_syncRoot)
            {
                m_cancToken.Cancel();
                // A fresh source lets actions enqueued after Cancel run, since the old token stays
                // cancelled.
                m_cancToken = new CancellationTokenSource();
                m_latestTask = null;
                Clear();
            }
        }

        private void Clear()
        {
            Task tsk;
            while (m_tasks.TryDequeue(out tsk)) ;
        }
    }

    /// <summary>
    /// Schedules the same way as SerialActionExecutor, but each action gets its argument as the
    /// task's state object, cast back to T.
    /// </summary>
    public class SerialActionExecutor<T>
    {
        private object m_syncRoot = new object();

        private ConcurrentQueue<Task> m_tasks;
        private Task m_latestTask;

        private CancellationTokenSource m_cancToken;

        public SerialActionExecutor()
        {
            m_tasks = new ConcurrentQueue<Task>();
            m_latestTask = null;
            m_cancToken = new CancellationTokenSource();
        }

        public void EnqueueAction(Action<T> action, T obj)
        {
            lock (m_syncRoot)
            {
                if (m_latestTask == null)
                    m_latestTask = Task.Factory.StartNew((k) =>
                    {
                        try { action((T)k); }
                        finally { Completing(); }
                    }, obj, m_cancToken.Token);
                else
                    m_tasks.Enqueue(new Task((k) => action((T)k), obj, m_cancToken.Token));

            }
        }

        public void EnqueueAction(Action<T> action, T obj, CancellationToken token)
        {
            lock (m_syncRoot)
            {
                if (m_latestTask == null)
                    m_latestTask = Task.Factory.StartNew((k) =>
                    {
                        try { action((T)k); }
                        finally { Completing(); }
                    }, obj, m_cancToken.Token);
                else
                    m_tasks.Enqueue(new Task((k) => action((T)k), obj, m_cancToken.Token));

            }
        }

        private void Completing(Task task)
        {
            // A thread's name can be set only once, so it is named only while still unnamed; a
            // pool thread reused later keeps its first name, and the managed thread id in it tells
            // threads apart.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "[SerialActionExecutor] Execute Thread " + Thread.CurrentThread.ManagedThreadId;

            try
            {

                lock (m_syncRoot)
                {
                    if (m_tasks.TryDequeue(out m_latestTask))
                    {
                        var next = m_latestTask;
                        task.ContinueWith(tsk =>
                        {
                            next.Start();
                            next.ContinueWith(t => Completing(t));
                        });

                    }
                }


            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        private void Completing()
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "[SerialActionExecutor] Execute Thread " + Thread.CurrentThread.ManagedThreadId;

            try
            {

                lock (m_syncRoot)
                {
                    var lastTask = m_latestTask;
                    if (m_tasks.TryDequeue(out m_latestTask))
                    {
                        var next = m_latestTask;
                        lastTask.ContinueWith(tsk =>
                        {
                            next.Start();
                            next.ContinueWith(t => Completing(t));
                        });

                    }
                }


            }
            catch (Exception ex)
            {
                ex.ToString();
            }
        }

        /// <summary>
        /// Cancels the shared source, so queued tasks built with its token will not run, and the
        /// source is replaced by a fresh one for later use.
        /// </summary>
        public void Cancel()
        {
            lock (m_syncRoot)
            {
                m_cancToken.Cancel();
                m_cancToken = new CancellationTokenSource();
                // Clearing m_latestTask lets the next EnqueueAction start at once instead of
                // waiting on the cancelled chain.
                m_latestTask = null;
                Clear();
            }
        }

        private void Clear()
        {
            Task tsk;
            while (m_tasks.TryDequeue(out tsk)) ;
        }
    }
}
