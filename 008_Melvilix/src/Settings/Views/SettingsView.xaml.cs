/*
 * Code-behind for the settings window, a MahApps Metro window that only loads its XAML content.
 */
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Melvilix.Settings.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : MetroWindow
    {
        public SettingsView()
        {
            this.InitializeComponent();
        }
    }
}
