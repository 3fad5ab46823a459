/*
 * Exported as the application menu. It starts with two top-level entries, File and View, whose
 * underscores mark their access keys.
 */
using Core.Framework.Menus;
using System.ComponentModel.Composition;
using Core.Framework.Services;

namespace Core.Modules.Shell.ViewModels
{
    [Export(typeof(IMenu))]
    public class MainMenuViewModel : MenuModel
    {
        [Import]
        IShell _shell;
        
        public MainMenuViewModel()
        {
            Add(new MenuItem("_File"), new MenuItem("_View"));
        }

        
    }
}
