/*
 * Code-behind for the output view, exported through MEF as non-shared, so every import creates its
 * own instance that loads the XAML.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Interaction logic for OutputView.xaml
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OutputView : UserControl
    {
        public OutputView()
        {
            this.InitializeComponent();
        }
    }
}
