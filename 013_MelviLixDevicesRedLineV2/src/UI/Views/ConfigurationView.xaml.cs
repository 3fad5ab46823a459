/*
 * Code-behind for the configuration view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for ConfigurationView.xaml
    /// </summary>
    public partial class ConfigurationView : UserControl
    {
        public ConfigurationView()
        {
            InitializeComponent();
        }
    }
}
