/*
 * Code-behind for the factory general view, which loads its XAML through InitializeComponent.
 */
#region

using System.Windows.Controls;

#endregion

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    ///     Interaction logic for FactoryGeneralView.xaml
    /// </summary>
    public partial class FactoryGeneralView : UserControl
    {
        public FactoryGeneralView()
        {
            InitializeComponent();
        }
    }
}
