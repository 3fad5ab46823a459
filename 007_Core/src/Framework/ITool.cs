/*
 * Caliburn.Micro screen shown as a tool pane, with a close command, a preferred pane location and
 * a visibility flag.
 */
using System.Windows.Input;
using Caliburn.Micro;
using Core.Framework.Services;

namespace Core.Framework
{
    public interface ITool : IScreen
    {
        ICommand CloseCommand { get; }
        PaneLocation PreferredLocation { get; }
        bool IsVisible { get; set; }
    }
}
