/*
 * Screen that holds a group of entities in a bindable backing collection and exposes it both typed
 * and through the untyped IEntityGroup members, which cast their arguments to T and forward to the
 * typed ones. Additions pass through TryAdd, which asks the subclass's CanAdd and rejects
 * duplicates before raising CollectionChanged and a Count notification. Removals made through the
 * group's members, including by index, all pass through Remove, so they raise CollectionChanged
 * too. Subclasses supply the name, the available modes and InitializeWhitSchema.
 */
using Caliburn.Micro;
using Core.Framework.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Core.Framework
{
    public abstract class GenericGroupViewModel<T> : Screen, IEntityGroup<T>
    {
        #region Fields

        private GroupMode m_Mode;
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        /// <summary>
        /// Ignores the sender argument and always reports this view model as the sender.
        /// </summary>
        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var temp = CollectionChanged;
            if (temp != null)
            {
                temp(this, e);
            }
        }

        /// <summary>
        /// Created empty in the constructor, so it is never null; only this class can replace it.
        /// </summary>
        public BindableCollection<DeviceWrapperViewModel> DevicesChannelsSchema { get; private set; }
        public abstract List<GroupMode> AvailableModes { get; set; }
        public abstract string Name { get; }
        #endregion
        #region Properties
        public virtual GroupMode Mode
        {
            get { return m_Mode; }
            // Stores the mode without raising any property-change notification.
            set
            {
                m_Mode = value;
            }
        }
        #endregion

        #region Entity Collection
        /// <summary>
        /// This is an easy to use interface for sub classes.
        /// </summary>
        protected BindableCollection<T> m_backEndEtities = new BindableCollection<T>();


        public abstract bool CanAdd(T value);
        public int Count { get { return m_backEndEtities.Count; } }

        /// <summary>
        /// Akes sure not to add repeated entities and returnes true if successful.
        /// </summary>
        public virtual bool TryAdd(T value)
        {
           // Order matters here: CanAdd is consulted first, so a rejected value returns false
           // without a duplicate check. An accepted value that is already present also returns
           // false and raises nothing.
           if(CanAdd(value))
           {
               if (!Contains(value))
               {
                   m_backEndEtities.Add(value);
                   OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
                   NotifyOfPropertyChange(() => Count);
                   return true;
               }
               else
                   return false;
           }
           else
               return false;       
        }

        /// <summary>
        /// Removes an entity.
        /// </summary>
        public void Remove(T value)
        {
            // The index is read before removal because afterwards IndexOf would return -1; the
            // Remove event carries that original position.
            int index=m_backEndEtities.IndexOf(value);
            m_backEndEtities.Remove(value);
            OnCollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value, index));
        }

        /// <summary>
        /// Returns true if the Collection conatins the given entity.
        /// </summary>
        public bool Contains(T value)
        {
            return m_backEndEtities.Contains(value );
        }

        /// <summary>
        /// Returns thw index of the entity if the Collection contains it; otherwise -1.
        /// </summary>
        public int IndexOf(T value)
        {
            return m_backEndEtities.IndexOf(value);
        }
        #region IList Members

        public T this[int index]
        {
            get
            {
                return m_backEndEtities[index];
            }
            // Assignment replaces the entry directly, bypassing CanAdd and the duplicate check,
            // and raises no CollectionChanged from this group.
            set
            {
                m_backEndEtities[index] = value;
            }
        }

        #endregion
        public IEnumerator<T> GetEnumerator()
        {
            return m_backEndEtities.GetEnumerator();
        }


        /// <summary>
        /// The cast throws InvalidCastException when the object is not a T, so untyped callers must
        /// pass the group's entity type.
        /// </summary>
        bool IEntityGroup.TryAdd(object value)
        {
            return TryAdd((T)value);
        }
        /// <summary>
        /// Removes through Remove, so CollectionChanged is raised.
        /// </summary>
        private void RemoveAt(int index)
        {
            // An index outside the collection throws from the indexer before anything is removed.
            Remove(m_backEndEtities[index]);
        }
        void IEntityGroup.Remove(object value)
        {
            Remove ((T) value);
        }

        bool IEntityGroup.Contains(object value)
        {
            return Contains((T)value);
        }

        int IEntityGroup.IndexOf(object value)
        {
            return IndexOf((T)value);
        }

        object IEntityGroup.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = (T)value;
            }
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator(){ return GetEnumerator(); }
     
        void IEntityGroup.RemoveAt( int index)
        {
            RemoveAt(index);
        }
        #endregion

        public GenericGroupViewModel()
        {
            DevicesChannelsSchema = new BindableCollection<DeviceWrapperViewModel>();
        }
        /// <summary>
        /// Sets the given mode and intializes the group usig the given schema.
        /// </summary>
        public abstract void InitializeWhitSchema( Dictionary<GenericDeviceViewModel, Dictionary<int, string>> schema, GroupMode mode );


    }
}
