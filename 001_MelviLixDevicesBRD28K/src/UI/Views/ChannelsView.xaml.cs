/*
 * Code-behind for the channels view, exported through MEF with a new instance per import; it only
 * loads its XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Logica di interazione per ChannelsView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class ChannelsView : UserControl
    {
        public ChannelsView()
        {
            InitializeComponent();
        }
    }
}
