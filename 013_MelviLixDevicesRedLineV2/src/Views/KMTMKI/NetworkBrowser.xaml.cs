/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.Views.KMTMKI
{
    public partial class NetworkBrowser : UserControl
    {
        public NetworkBrowser()
        {
            InitializeComponent();
        }
    }
}
