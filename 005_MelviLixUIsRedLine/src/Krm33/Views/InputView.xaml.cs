/*
 * Code-behind for the input view; the constructor only loads the XAML layout through
 * InitializeComponent and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Threading;
using Caliburn.Micro;

namespace MelviLix.UIs.RedLine.Krm33.Views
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
