// Stand-in for Caliburn.Micro 1.x: Execute, runs work on the UI thread (inline when no dispatcher is set).
using System;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    public static class Execute
    {
        // Set by InitializeWithDispatcher; while null, everything runs inline on the caller's thread.
        private static Func<bool> s_checkAccess;
        private static Action<System.Action> s_invoke;
        private static Action<System.Action> s_post;

        /// <summary>Binds Execute to the dispatcher of the calling (UI) thread.</summary>
        public static void InitializeWithDispatcher()
        {
            DispatcherBinding.Bind(out s_checkAccess, out s_invoke, out s_post);
        }

        public static void OnUIThread(this System.Action action)
        {
            if (s_invoke == null || s_checkAccess()) action();
            else s_invoke(action);
        }

        public static void BeginOnUIThread(this System.Action action)
        {
            if (s_post == null) action();
            else s_post(action);
        }

        public static Task OnUIThreadAsync(this System.Action action)
        {
            var source = new TaskCompletionSource<object>();
            System.Action run = () =>
            {
                try { action(); source.SetResult(null); }
                catch (Exception e) { source.SetException(e); }
            };
            if (s_post == null) run();
            else s_post(run);
            return source.Task;
        }
    }

    // Kept apart so that the dispatcher types are only touched once a dispatcher is asked for.
    internal static class DispatcherBinding
    {
        internal static void Bind(out Func<bool> checkAccess, out Action<System.Action> invoke, out Action<System.Action> post)
        {
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            checkAccess = dispatcher.CheckAccess;
            invoke = action =>
            {
                Exception error = null;
                dispatcher.Invoke(new System.Action(() => { try { action(); } catch (Exception e) { error = e; } }));
                if (error != null) throw new System.Reflection.TargetInvocationException(error);
            };
            post = action => dispatcher.BeginInvoke(action);
        }
    }
}
