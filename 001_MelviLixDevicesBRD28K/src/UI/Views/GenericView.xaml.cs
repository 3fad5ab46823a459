/*
 * Code-behind for the generic view, exported through MEF with a new instance per import; it only
 * loads its XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Logica di interazione per GenericView.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public partial class GenericView : UserControl
    {
        public GenericView()
        {
            InitializeComponent();
        }
    }
}
