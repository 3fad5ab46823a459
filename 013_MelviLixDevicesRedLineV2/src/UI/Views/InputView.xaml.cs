/*
 * Code-behind for the input view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for InputView.xaml
    /// </summary>
    public partial class InputView : UserControl
    {
        public InputView()
        {
            InitializeComponent();
        }
    }
}
