// Stand-in for MahApps.Metro: MetroWindow, a plain WPF Window (no Metro styling or resources).
using System.Windows;

namespace MahApps.Metro.Controls
{
    public class MetroWindow : Window
    {
    }
}
