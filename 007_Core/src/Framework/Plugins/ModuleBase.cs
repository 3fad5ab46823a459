using System.ComponentModel.Composition;
using Core.Framework.Menus;
using Core.Framework.Services;

namespace Core.Framework.Plugins
{
    /// <summary>
    /// Base for the modules the shell initializes once its view is loaded. The shell and its menu
    /// are imported into properties, since the shell itself imports the modules.
    /// </summary>
    public abstract class ModuleBase : IModule
    {
        [Import]
        protected IShell Shell { get; set; }

        protected IMenu MainMenu
        {
            get { return Shell.MainMenu; }
        }

        public abstract void Initialize();
    }
}
