/*
 * Code-behind for the routing view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for RoutingView.xaml
    /// </summary>
    public partial class RoutingView : UserControl
    {
        public RoutingView()
        {
            InitializeComponent();
        }
    }
}
