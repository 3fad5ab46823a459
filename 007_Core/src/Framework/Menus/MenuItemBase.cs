using Caliburn.Micro;

namespace Core.Framework.Menus
{
    /// <summary>
    /// A menu entry holding its child entries; Separator is the one shared separator line.
    /// </summary>
    public class MenuItemBase : BindableCollection<MenuItemBase>
    {
        public static MenuItemBase Separator
        {
            get { return s_separator; }
        }
        private static readonly MenuItemBase s_separator = new MenuItemBase();

        /// <summary>
        /// Null for the separator, which has no text.
        /// </summary>
        public virtual string Name
        {
            get { return null; }
        }

        public void Add(params MenuItemBase[] menuItems)
        {
            foreach (var item in menuItems)
                base.Add(item);
        }
    }
}
