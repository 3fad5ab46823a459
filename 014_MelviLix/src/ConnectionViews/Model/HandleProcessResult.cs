/*
 * Wraps a network browser request as one step of a Caliburn coroutine. Execute starts a background
 * worker, and when the worker reports completion, Completed is raised so the coroutine can move
 * on. The request given to the constructor, or to ProcessMessage, is kept in a field.
 * ProcessMessage only builds the result.
 */
using System;
using Caliburn.Micro;
using System.ComponentModel;
using Core.Framework.Services.Events;
using System.Windows;
using Core.Framework.Services;
using System.Windows.Controls;

namespace ConnectionViews.Model
{
    class HandleProcessResult : IResult
    {
        public event EventHandler<ResultCompletionEventArgs> Completed;

         BackgroundWorker worker;
         NetworkBrowserRequest message;

        public HandleProcessResult(NetworkBrowserRequest Message)
        {
            worker = new BackgroundWorker();
            message = Message;
        }


        public void Execute(ActionExecutionContext context)
        {
            worker.DoWork += (sender, e) =>
            {
                

            };

            worker.RunWorkerCompleted += (sender, e) =>
            {

                OnCompleted();

            };

            worker.RunWorkerAsync();
            
        }
        void OnCompleted()
        {
            // Handlers get default completion arguments, which report no error and no
            // cancellation.
            if (Completed != null)
                Completed(this, new ResultCompletionEventArgs());
        }


        public static IResult ProcessMessage(NetworkBrowserRequest message)
        {
            return new HandleProcessResult(message);
        }
    }
}
