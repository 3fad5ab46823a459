/*
 * Code-behind for a WPF user control whose constructor does nothing beyond loading its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using MelviLix.Devices.RedLineV2.UI.ViewModels;

namespace MelviLix.Devices.RedLineV2.Views.KMTMKIGroup
{
    public partial class Tuning : UserControl
    {
        public Tuning()
        {
            InitializeComponent();
        }
    }
}
