/*
 * Base for UI plugins. Subclasses implement Initialize and can fill m_ExportedUI with keys mapped
 * to types; ExportedUI returns that same dictionary, not a copy.
 */
using System;
using System.Collections.Generic;

namespace Core.Framework.Plugins
{
    public abstract class UIPluginBase : IUIPlugin
    {
        #region IUIPlugin Members

        public abstract void Initialize();

        public IDictionary<object, Type> ExportedUI
        {
            get { return m_ExportedUI; }
        }

        #endregion
        protected Dictionary<object, Type> m_ExportedUI = new Dictionary<object, Type>();
    }
}
