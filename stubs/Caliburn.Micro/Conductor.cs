// Stand-in for Caliburn.Micro 1.x: conductors (a screen that activates, deactivates and closes its child items).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Caliburn.Micro
{
    public interface IConductor
    {
        void ActivateItem(object item);
        void DeactivateItem(object item, bool close);
    }

    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        public abstract void ActivateItem(T item);

        public abstract void DeactivateItem(T item, bool close);

        void IConductor.ActivateItem(object item) { ActivateItem((T)item); }

        void IConductor.DeactivateItem(object item, bool close) { DeactivateItem((T)item, close); }

        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is IChild child && child.Parent != this)
                child.Parent = this;
            return newItem;
        }

        protected static void AskCanClose(object item, Action<bool> callback)
        {
            if (item is IGuardClose guard) guard.CanClose(callback);
            else callback(true);
        }
    }

    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T> where T : class
    {
        private T m_activeItem;

        public T ActiveItem
        {
            get { return m_activeItem; }
            set { ActivateItem(value); }
        }

        /// <summary>Deactivates the current item (closing it when asked), then makes the new item current and activates it if this conductor is active.</summary>
        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            ScreenExtensions.TryDeactivate(m_activeItem, closePrevious);
            newItem = EnsureItem(newItem);
            if (IsActive)
                ScreenExtensions.TryActivate(newItem);
            m_activeItem = newItem;
            NotifyOfPropertyChange("ActiveItem");
        }

        protected override void OnActivate()
        {
            ScreenExtensions.TryActivate(ActiveItem);
        }
    }

    /// <summary>Holds the collection conductor the parts derive from (Conductor&lt;T&gt;.Collection.OneActive).</summary>
    public class Conductor<T> where T : class
    {
        public class Collection
        {
            /// <summary>Conducts many items, of which one is active.</summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                private readonly BindableCollection<T> m_items = new BindableCollection<T>();

                public OneActive()
                {
                    // Only added items get Parent set; Caliburn.Micro also clears Parent on
                    // removed or replaced items, so here a removed item keeps this conductor as
                    // its Parent.
                    m_items.CollectionChanged += (s, e) =>
                    {
                        if (e.NewItems != null)
                            foreach (var item in e.NewItems.OfType<IChild>()) item.Parent = this;
                    };
                }

                public IObservableCollection<T> Items => m_items;

                public override void ActivateItem(T item)
                {
                    if (item != null && item.Equals(ActiveItem))
                    {
                        if (IsActive) ScreenExtensions.TryActivate(item);
                        return;
                    }
                    ChangeActiveItem(item, false);
                }

                /// <summary>Deactivates the item; when closing, and the item agrees, activates its neighbour if it was active, closes it and removes it.</summary>
                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null) return;
                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(item, false);
                        return;
                    }
                    AskCanClose(item, canClose => { if (canClose) CloseItem(item); });
                }

                private void CloseItem(T item)
                {
                    if (item.Equals(ActiveItem))
                    {
                        var index = m_items.IndexOf(item);
                        var next = index > 0 ? m_items[index - 1] : index + 1 < m_items.Count ? m_items[index + 1] : default(T);
                        ChangeActiveItem(next, true);
                    }
                    else
                    {
                        ScreenExtensions.TryDeactivate(item, true);
                    }
                    m_items.Remove(item);
                }

                protected override T EnsureItem(T newItem)
                {
                    // A null item stays null here, where Caliburn.Micro instead activates a
                    // neighbour of the current active item.
                    if (newItem != null && !m_items.Contains(newItem))
                        m_items.Add(newItem);
                    return base.EnsureItem(newItem);
                }

                public override void CanClose(Action<bool> callback)
                {
                    var all = true;
                    // Combines the answers as they come and reports at once, so a guard answering
                    // later is not counted; Caliburn.Micro's default strategy waits for each
                    // answer and closes the items that agreed when any refuses.
                    foreach (var item in m_items.ToList())
                        AskCanClose(item, canClose => all &= canClose);
                    callback(all);
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(ActiveItem, false);
                        return;
                    }
                    ChangeActiveItem(default(T), true);
                    foreach (var item in m_items.ToList())
                        ScreenExtensions.TryDeactivate(item, true);
                    m_items.Clear();
                }
            }
        }
    }
}
