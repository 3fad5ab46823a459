/*
 * Wraps a plain action as a Caliburn.Micro IResult, so a coroutine can run it and then signal
 * completion to the framework.
 */
using Caliburn.Micro;
using System;

namespace Melvilix.Settings.Result
{
    internal class OpenSettingsResult : IResult
    {
        public event EventHandler<ResultCompletionEventArgs> Completed;

        private System.Action _action;
        public OpenSettingsResult(System.Action action)
        {
            _action = action;
        }


        public void Execute(ActionExecutionContext context)
        {
            _action();
            // Completion is raised only after the action returns; if the action throws, Completed
            // is not raised.
            OnCompleted();
        }

        private void OnCompleted()
        {
            if( Completed != null)
                Completed(this,new ResultCompletionEventArgs());
        }

        public static IResult OpenSetting(System.Action action)
        {
            return new OpenSettingsResult(action);
        }
    }
}
