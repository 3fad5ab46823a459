/*
 * Code-behind for the General view. Its constructor only calls InitializeComponent to load the
 * XAML layout, and there is no further logic here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using UIControl;
using MelviLix.Devices.Concert.UI.ViewModels;

namespace MelviLix.Devices.Concert.UI.Views
{
    /// <summary>
    /// Interaction logic for GeneralView.xaml
    /// </summary>
    public partial class GeneralView : UserControl
    {
        public GeneralView()
        {
            InitializeComponent();
        }
    }
}
