/*
 * Base class for dockable tool panes. Each tool states a preferred pane location, may supply an
 * icon, and has a bindable visibility flag that starts as true.
 */
using Core.Framework.Services;
using System.Windows.Input;
using System.Windows.Media;
using System;

namespace Core.Framework
{
    public abstract class Tool : LayoutItemBase, ITool
    {
        protected Tool() 
        {
            IsVisible = true;
        }
        public abstract PaneLocation PreferredLocation { get; }
        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {

                // Created on first access and then reused; running it only hides the tool and
                // leaves the instance in place.
                return _closeCommand ??
                       (_closeCommand = new RelayCommand(p => { IsVisible = false; }, p => true));
            }
        }

       
        public virtual Uri IconSource
        {
            get { return null; }
        }

        public virtual ImageSource ImageSource
        {
            get { return null; }
        }

        private bool _isVisible;

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                // Change notification is raised on every assignment, even when the value stays the
                // same.
                _isVisible = value;
                NotifyOfPropertyChange(() => IsVisible);
            }
        }
    }
}
