/*
 * Observable collection of menu items that also exposes an All sequence.
 */
using System.Collections.Generic;
using Caliburn.Micro;

namespace Core.Framework.Menus
{
    public interface IMenu : IObservableCollection<MenuItemBase>
    {
        IEnumerable<MenuItemBase> All { get; }
    }
}
