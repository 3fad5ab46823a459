/*
 * Code-behind for the factory view; it only loads its XAML and declares a NonShared creation
 * policy.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Logica di interazione per FactoryView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class FactoryView : UserControl
    {
        public FactoryView()
        {
            InitializeComponent();
        }
    }
}
