/*
 * Controls the shell through a settable title and icon and a Close call.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Core.Framework.Services
{
    public interface IShellManager
    {
        string Title { get; set; }
        ImageSource Icon { get; set; }

        void Close();
    }
}
