/*
 * Code-behind for the input view. MEF exports it with a non-shared policy, so each import receives
 * a new instance.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.UI.Views
{
    /// <summary>
    /// Interaction logic for InputView.xaml
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class InputView : UserControl
    {
        public InputView()
        {
            this.InitializeComponent();
        }
    }
}
