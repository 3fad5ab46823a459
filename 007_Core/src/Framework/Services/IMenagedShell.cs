/*
 * Exposes a settable title and icon image for the shell.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Core.Framework.Services
{
    public interface IMenagedShell
    {
        string Title { get; set; }
        ImageSource Icon { get; set; }
    }
}
