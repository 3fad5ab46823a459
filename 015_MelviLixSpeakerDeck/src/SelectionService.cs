using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Caliburn.Micro;

namespace MelviLix.SpeakerDeck
{
    /// <summary>
    /// The selection of the workspace: one shared instance, fetched through IoC by the deck and by
    /// each entity, over the deck's items.
    /// </summary>
    [Export(typeof(SelectionService))]
    public class SelectionService
    {
        private readonly List<ISelectable> m_Selection = new List<ISelectable>();
        private IObservableCollection<IDeckEntity> m_Items;

        /// <summary>
        /// A copy, so callers may close the selected entities while they go through it.
        /// </summary>
        public List<ISelectable> CurrentSelection
        {
            get { return new List<ISelectable>(m_Selection); }
        }

        /// <summary>
        /// An entity that leaves the items leaves the selection too.
        /// </summary>
        public void SetItems(IObservableCollection<IDeckEntity> items)
        {
            m_Items = items;
            m_Items.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                    ClearSelection();
                else if (e.OldItems != null)
                    foreach (var item in e.OldItems.OfType<ISelectable>())
                        RemoveFromSelection(item);
            };
        }

        public void SelectItem(ISelectable item)
        {
            ClearSelection();
            AddToSelection(item);
        }

        public void AddToSelection(ISelectable item)
        {
            if (item == null || m_Selection.Contains(item))
                return;
            item.IsSelected = true;
            m_Selection.Add(item);
        }

        public void RemoveFromSelection(ISelectable item)
        {
            if (m_Selection.Remove(item))
                item.IsSelected = false;
        }

        public void ClearSelection()
        {
            foreach (var item in m_Selection)
                item.IsSelected = false;
            m_Selection.Clear();
        }

        public void SelectAll()
        {
            foreach (var item in m_Items)
                AddToSelection(item);
        }

        /// <summary>
        /// The entity and the entities whose parent it is.
        /// </summary>
        public IEnumerable<IDeckEntity> GetGroupMembers(IDeckEntity item)
        {
            return new[] { item }.Concat(m_Items.Where(x => x.ParentID == item.ID && x != item)).ToList();
        }
    }
}
