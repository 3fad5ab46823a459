/*
 * Abstract base for settings screens: a Caliburn.Micro Screen implementing ISetting with a display
 * name, a default flag only subclasses can set, and a Save each subclass must provide.
 */
using Caliburn.Micro;
using Core.Framework.Services.Settings;

namespace Core.Framework
{
    public abstract class SettingViewModelBase : Screen, ISetting
    {
        private string _displayName;
        public virtual string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        private bool _isDefault;
        public virtual bool IsDefault
        {
            get { return _isDefault; }
            protected set { _isDefault = value; }
        }

        public abstract void Save();
    }
}
