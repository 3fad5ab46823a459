// Stand-in for Caliburn.Micro 1.x: the screen contracts, ViewAware and Screen (activation, deactivation, closing).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }

    public interface IActivate
    {
        bool IsActive { get; }
        void Activate();
    }

    public interface IDeactivate
    {
        void Deactivate(bool close);
        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    public interface IClose
    {
        void TryClose();
    }

    public interface IGuardClose : IClose
    {
        void CanClose(Action<bool> callback);
    }

    public interface IChild
    {
        object Parent { get; set; }
    }

    public interface IViewAware
    {
        void AttachView(object view, object context = null);
        object GetView(object context = null);
    }

    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, INotifyPropertyChanged
    {
    }

    /// <summary>Keeps the views bound to the model, one per context; views are held as object so that no UI type is needed here.</summary>
    public class ViewAware : PropertyChangedBase, IViewAware
    {
        private static readonly object s_defaultContext = new object();
        private readonly Dictionary<object, object> m_views = new Dictionary<object, object>();

        public virtual void AttachView(object view, object context = null)
        {
            m_views[context ?? s_defaultContext] = view;
            OnViewAttached(view, context);
        }

        public virtual object GetView(object context = null)
        {
            object view;
            m_views.TryGetValue(context ?? s_defaultContext, out view);
            return view;
        }

        /// <summary>Called when a view is bound to this model.</summary>
        protected virtual void OnViewAttached(object view, object context) { }

        /// <summary>Called when a bound view has loaded.</summary>
        protected virtual void OnViewLoaded(object view) { }

        internal void RaiseViewLoaded(object view) { OnViewLoaded(view); }

        internal IEnumerable<object> AttachedViews => m_views.Values.ToList();

        internal void ForgetViews() { m_views.Clear(); }
    }

    public class Screen : ViewAware, IScreen, IChild
    {
        private string m_displayName;
        private object m_parent;
        private bool m_isActive;
        private bool m_closed;

        public Screen()
        {
            m_displayName = GetType().FullName;
        }

        public virtual object Parent
        {
            get { return m_parent; }
            set { m_parent = value; NotifyOfPropertyChange("Parent"); }
        }

        public virtual string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; NotifyOfPropertyChange("DisplayName"); }
        }

        public bool IsActive
        {
            get { return m_isActive; }
            private set { m_isActive = value; NotifyOfPropertyChange("IsActive"); }
        }

        public bool IsInitialized { get; private set; }

        public event EventHandler<DeactivationEventArgs> Deactivated;

        void IActivate.Activate()
        {
            if (IsActive) return;
            if (!IsInitialized)
            {
                IsInitialized = true;
                OnInitialize();
            }
            m_closed = false;
            IsActive = true;
            OnActivate();
        }

        void IDeactivate.Deactivate(bool close)
        {
            // An inactive screen is still closed once (e.g. a conductor closing an item that is not active).
            if (!IsActive && !(close && IsInitialized && !m_closed)) return;
            m_closed = close;
            IsActive = false;
            OnDeactivate(close);
            Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
            if (close) ForgetViews();
        }

        /// <summary>Called once, on the first activation.</summary>
        protected virtual void OnInitialize() { }

        protected virtual void OnActivate() { }

        protected virtual void OnDeactivate(bool close) { }

        public virtual void CanClose(Action<bool> callback)
        {
            callback(true);
        }

        /// <summary>Asks the conductor to close this screen; without one, closes the window showing it.</summary>
        public virtual void TryClose()
        {
            if (Parent is IConductor conductor)
            {
                conductor.DeactivateItem(this, true);
                return;
            }
            // DependencyObject lives in WindowsBase; the window types are only touched for such views.
            foreach (var view in AttachedViews)
                if (view is System.Windows.DependencyObject && ViewCloser.TryClose(view, this)) return;
        }
    }

    internal static class ScreenExtensions
    {
        public static void TryActivate(object item) { (item as IActivate)?.Activate(); }

        public static void TryDeactivate(object item, bool close) { (item as IDeactivate)?.Deactivate(close); }
    }
}
