/*
 * Code-behind for a WPF user control exported through MEF; its constructor only builds the
 * declared content with InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace Core.Framework.Common
{
    /// <summary>
    /// Interaction logic for UnsupportedDeviceView.xaml
    /// </summary>
    [Export]
    public partial class UnsupportedDeviceView : UserControl
    {
        public UnsupportedDeviceView()
        {
            InitializeComponent();
        }
        
    }
}
