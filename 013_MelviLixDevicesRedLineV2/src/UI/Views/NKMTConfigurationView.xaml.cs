/*
 * Code-behind for the NKMT configuration view, which loads its XAML when constructed.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    ///     Interaction logic for NKMTConfigurationView.xaml
    /// </summary>
    public partial class NKMTConfigurationView : UserControl
    {
        public NKMTConfigurationView()
        {
            InitializeComponent();
        }
    }
}
