using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.Concert.Views.KH
{
    /// <summary>
    /// Interaction logic for NetworkBrowser.xaml
    /// </summary>
    public partial class NetworkBrowser : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public NetworkBrowser()
        {
            // Builds the network browser panel from its XAML.
            this.InitializeComponent();
        }
    }
}
