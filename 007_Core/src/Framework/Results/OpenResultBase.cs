using System;
using Caliburn.Micro;

namespace Core.Framework.Results
{
    /// <summary>
    /// Base for results that open a child: holds the configure and shutdown hooks and raises
    /// Completed with the error, if any.
    /// </summary>
    public abstract class OpenResultBase<TTarget> : IOpenResult<TTarget>
    {
        protected Action<TTarget> _setData;
        protected Action<TTarget> _onConfigure;
        protected Action<TTarget> _onShutDown;

        public Action<TTarget> OnConfigure
        {
            get { return _onConfigure; }
            set { _onConfigure = value; }
        }

        public Action<TTarget> OnShutDown
        {
            get { return _onShutDown; }
            set { _onShutDown = value; }
        }

        public event EventHandler<ResultCompletionEventArgs> Completed;

        public abstract void Execute(ActionExecutionContext context);

        protected virtual void OnCompleted(Exception exception)
        {
            var handler = Completed;
            if (handler != null)
                handler(this, new ResultCompletionEventArgs { Error = exception });
        }
    }
}
