/*
 * Code-behind for the output configuration view, which loads its XAML through InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for OutputConfigurationView.xaml
    /// </summary>
    public partial class OutputConfigurationView
    {
        public OutputConfigurationView()
        {
            InitializeComponent();
        }
    }
}
