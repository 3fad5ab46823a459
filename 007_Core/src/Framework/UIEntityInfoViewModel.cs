/*
 * Wraps an IUIEntityInfo for binding: Name and Guid read and write straight through to the wrapped
 * object and raise change notification only when the value differs, while CanOpen lives in the
 * view model and starts true.
 */
using System;
using Caliburn.Micro;
using System.Linq.Expressions;
using Core.Framework.Services.UI;

namespace Core.Framework
{
    public class UIEntityInfoViewModel : PropertyChangedBase, IUIEntityInfo
    {
        /// <summary>
        /// Shared with whoever supplied it; changes made directly on that object bypass the
        /// notifications raised here.
        /// </summary>
        protected IUIEntityInfo Entityinfo;

        public UIEntityInfoViewModel(IUIEntityInfo entityinfo)
        {
            Entityinfo = entityinfo;
            CanOpen = true;
        }

        public string Name
        {
            get
            {
                return Entityinfo.Name;
            }
            set
            {
                // When the value is unchanged, both the write and the notification are skipped.
                if (Entityinfo.Name != value)
                {
                    Entityinfo.Name = value;
                    NotifyOfPropertyChange(() => Name);
                }
            }
        }

        public int Guid
        {
            get
            {
                return Entityinfo.Guid;
            }
            set
            {
                if (Entityinfo.Guid != value)
                {
                    Entityinfo.Guid = value;
                    NotifyOfPropertyChange(() => Guid);
                }
            }
        }

        private bool _canOpen;
        public bool CanOpen
        {
            get { return _canOpen; }
            set 
            {
                if (_canOpen != value)
                {
                    _canOpen = value;
                    NotifyOfPropertyChange(() => CanOpen);
                }
            }
        }
    }
}
