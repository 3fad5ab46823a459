/*
 * Code-behind for the factory view, which only loads its XAML markup.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for FactoryView.xaml
    /// </summary>
    public partial class FactoryView : UserControl
    {
        public FactoryView()
        {
            InitializeComponent();
        }
    }
}
