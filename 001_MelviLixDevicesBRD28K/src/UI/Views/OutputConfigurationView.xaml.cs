/*
 * Code-behind for the output configuration view; it only loads its XAML and declares a NonShared
 * creation policy.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Logica di interazione per OutputConfigurationView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OutputConfigurationView : UserControl
    {
        public OutputConfigurationView()
        {
            InitializeComponent();
        }
    }
}
