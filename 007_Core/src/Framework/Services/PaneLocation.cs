/*
 * Docking positions a pane can request; Left is the zero default.
 */
namespace Core.Framework.Services
{
    public enum PaneLocation
    {
        Left,
        Right,
        Bottom,
        Center
    }
}
