/*
 * Code-behind for the NKMT delay view, which only loads its XAML.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for NKMTDelayView.xaml
    /// </summary>
    public partial class NKMTDelayView : UserControl
    {
        public NKMTDelayView()
        {
            InitializeComponent();
        }
    }
}
