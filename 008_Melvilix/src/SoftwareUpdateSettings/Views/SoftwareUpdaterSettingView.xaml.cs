/*
 * Code-behind for the software update settings page, a user control that only loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Melvilix.SoftwareUpdateSettings.Views
{
    /// <summary>
    /// Interaction logic for SoftwareUpdaterSettingView.xaml
    /// </summary>
    public partial class SoftwareUpdaterSettingView : UserControl
    {
        public SoftwareUpdaterSettingView()
        {
            this.InitializeComponent();
        }
    }
}
