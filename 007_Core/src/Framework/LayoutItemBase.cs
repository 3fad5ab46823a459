using Caliburn.Micro;

namespace Core.Framework
{
    /// <summary>
    /// Base screen for the items the shell lays out in its panes.
    /// </summary>
    public abstract class LayoutItemBase : Screen
    {
    }
}
