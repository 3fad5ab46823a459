// Stand-in for Caliburn.Micro 1.x: IObservableCollection<T> and BindableCollection<T> (changes run on the UI thread).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// Caliburn.Micro's IObservableCollection also declares AddRange, Refresh and IsNotifying; this
    /// stub declares only RemoveRange.
    /// </summary>
    public interface IObservableCollection<T> : IList<T>, INotifyPropertyChanged, INotifyCollectionChanged
    {
        void RemoveRange(IEnumerable<T> items);
    }

    public class BindableCollection<T> : ObservableCollection<T>, IObservableCollection<T>
    {
        /// <summary>
        /// Caliburn.Micro exposes this as the public IsNotifying, which callers can switch off;
        /// here only the batch in RemoveRange sets it.
        /// </summary>
        private bool m_suspended;

        public BindableCollection() { }

        public BindableCollection(IEnumerable<T> collection) : base(collection) { }

        protected override void InsertItem(int index, T item) { Execute.OnUIThread(() => base.InsertItem(index, item)); }

        protected override void SetItem(int index, T item) { Execute.OnUIThread(() => base.SetItem(index, item)); }

        protected override void RemoveItem(int index) { Execute.OnUIThread(() => base.RemoveItem(index)); }

        protected override void MoveItem(int oldIndex, int newIndex) { Execute.OnUIThread(() => base.MoveItem(oldIndex, newIndex)); }

        protected override void ClearItems() { Execute.OnUIThread(() => base.ClearItems()); }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!m_suspended) base.OnCollectionChanged(e);
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (!m_suspended) base.OnPropertyChanged(e);
        }

        public virtual void RemoveRange(IEnumerable<T> items)
        {
            var list = items.ToList();
            Execute.OnUIThread(() => Batch(() =>
            {
                foreach (var item in list)
                {
                    var index = IndexOf(item);
                    if (index >= 0) base.RemoveItem(index);
                }
            }));
        }

        private void Batch(System.Action change)
        {
            m_suspended = true;
            try { change(); }
            finally { m_suspended = false; }
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
