/*
 * Code-behind for the delay view; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.UI.Views
{
    /// <summary>
    /// Interaction logic for DelayView.xaml
    /// </summary>
    public partial class DelayView : UserControl
    {
        public DelayView()
        {
            InitializeComponent();
        }
    }
}
