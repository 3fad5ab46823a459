// Stand-in for Caliburn.Micro 1.x: IWindowManager and WindowManager (locates the model's view, binds it and shows it as a window).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);
        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>No member signature holds a WPF type, so it can be created (and exported) where WPF is missing.</summary>
    public class WindowManager : IWindowManager
    {
        /// <summary>Shows the model's window modally, owned by the active window; blocks until it closes.</summary>
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            return WindowFactory.Create(rootModel, true, context, settings).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            WindowFactory.Create(rootModel, false, context, settings).Show();
        }
    }

    internal static class WindowFactory
    {
        /// <summary>The model's view as a window (wrapped in one unless it is a Window), bound, activated; closing it closes the model.</summary>
        internal static Window Create(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, null, context);
            var window = view as Window ?? new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, DataContext = rootModel };
            ViewModelBinder.Bind(rootModel, view, context);
            if (!ReferenceEquals(window, view)) (rootModel as IViewAware)?.AttachView(window, context);

            if (rootModel is IHaveDisplayName && !BindingOperations.IsDataBound(window, Window.TitleProperty))
                window.SetBinding(Window.TitleProperty, new Binding("DisplayName") { Mode = BindingMode.OneWay });
            if (isDialog)
            {
                var owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && !ReferenceEquals(w, window));
                if (owner != null) window.Owner = owner;
            }
            if (settings != null)
                foreach (var pair in settings)
                    window.GetType().GetProperty(pair.Key)?.SetValue(window, pair.Value, null);

            if (rootModel is IGuardClose guard)
                window.Closing += (s, e) => guard.CanClose(canClose => e.Cancel |= !canClose);
            if (rootModel is IDeactivate deactivate)
                window.Closed += (s, e) => deactivate.Deactivate(true);
            (rootModel as IActivate)?.Activate();
            return window;
        }
    }
}
