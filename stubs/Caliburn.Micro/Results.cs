// Stand-in for Caliburn.Micro 1.x: IResult, its context and completion args, and the coroutine runner.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Caliburn.Micro
{
    /// <summary>Where a result runs; the view-side members are typed object so that the class loads without WPF.</summary>
    public class ActionExecutionContext
    {
        public object Target { get; set; }
        public MethodInfo Method { get; set; }
        public object View { get; set; }
        public object Source { get; set; }
        public object EventArgs { get; set; }
    }

    public class ResultCompletionEventArgs : EventArgs
    {
        public Exception Error { get; set; }
        public bool WasCancelled { get; set; }
    }

    public interface IResult
    {
        void Execute(ActionExecutionContext context);
        event EventHandler<ResultCompletionEventArgs> Completed;
    }

    public static class Coroutine
    {
        /// <summary>Runs the results in order: builds each up, executes it and goes on when it completes; stops on an error or a cancel.</summary>
        public static void BeginExecute(IEnumerator<IResult> coroutine, ActionExecutionContext context = null, EventHandler<ResultCompletionEventArgs> callback = null)
        {
            context = context ?? new ActionExecutionContext();
            new Runner(coroutine, context, callback).Next(null, new ResultCompletionEventArgs());
        }

        private sealed class Runner
        {
            private readonly IEnumerator<IResult> m_coroutine;
            private readonly ActionExecutionContext m_context;
            private readonly EventHandler<ResultCompletionEventArgs> m_callback;

            public Runner(IEnumerator<IResult> coroutine, ActionExecutionContext context, EventHandler<ResultCompletionEventArgs> callback)
            {
                m_coroutine = coroutine;
                m_context = context;
                m_callback = callback;
            }

            public void Next(object sender, ResultCompletionEventArgs args)
            {
                if (sender is IResult previous) previous.Completed -= Next;
                if (args.Error == null && !args.WasCancelled)
                {
                    bool more;
                    try { more = m_coroutine.MoveNext(); }
                    catch (Exception e) { Finish(new ResultCompletionEventArgs { Error = e }); return; }
                    if (more)
                    {
                        var result = m_coroutine.Current;
                        try
                        {
                            IoC.BuildUp(result);
                            result.Completed += Next;
                            result.Execute(m_context);
                        }
                        catch (Exception e) { result.Completed -= Next; Finish(new ResultCompletionEventArgs { Error = e }); }
                        return;
                    }
                }
                Finish(args);
            }

            private void Finish(ResultCompletionEventArgs args)
            {
                m_coroutine.Dispose();
                if (args.Error != null) LogManager.GetLog(typeof(Coroutine)).Error(args.Error);
                // Only the given callback is told of the end; Caliburn.Micro also raises its
                // static Coroutine.Completed event, which this stub does not declare.
                m_callback?.Invoke(this, args);
            }
        }
    }
}
