/*
 * Code-behind for a WPF user control whose constructor only builds its declared content with
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace Core.Framework.Common
{
    /// <summary>
    /// Interaction logic for GenericDeviceNetworkBrowserView.xaml
    /// </summary>
    public partial class GenericDeviceNetworkBrowserView : UserControl
    {
        public GenericDeviceNetworkBrowserView()
        {
            InitializeComponent();
        }
    }
}
