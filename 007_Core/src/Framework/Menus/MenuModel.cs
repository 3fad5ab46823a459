using System.Collections.Generic;
using Caliburn.Micro;

namespace Core.Framework.Menus
{
    /// <summary>
    /// The top-level menu entries; All lists them.
    /// </summary>
    public class MenuModel : BindableCollection<MenuItemBase>, IMenu
    {
        public IEnumerable<MenuItemBase> All
        {
            get { return this; }
        }

        public void Add(params MenuItemBase[] menuItems)
        {
            foreach (var item in menuItems)
                base.Add(item);
        }
    }

    /// <summary>
    /// Names of the shell's top-level menus, as MenuItem.Name gives them.
    /// </summary>
    public static class MainMenus
    {
        public const string View = "View";
    }
}
