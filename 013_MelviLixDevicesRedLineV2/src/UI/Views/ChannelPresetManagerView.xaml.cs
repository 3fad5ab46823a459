/*
 * Code-behind for the channel preset manager view. Its constructor only loads the XAML-defined
 * layout.
 */
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for ChannelPresetManagerView.xaml
    /// </summary>
    public partial class ChannelPresetManagerView : UserControl
    {
        public ChannelPresetManagerView()
        {
            InitializeComponent();
        }
    }
}
