/*
 * Code-behind for the NKMT presets view, which loads its XAML when constructed.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for NKMTPresetsView.xaml
    /// </summary>
    public partial class NKMTPresetsView : UserControl
    {
        public NKMTPresetsView()
        {
            InitializeComponent();
        }
    }
}
