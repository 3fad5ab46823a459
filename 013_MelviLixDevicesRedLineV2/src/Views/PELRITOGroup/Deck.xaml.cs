/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.RedLineV2.Views.PELRITOGroup
{
    public partial class Deck : UserControl
    {
        public Deck()
        {
            InitializeComponent();
        }
    }
}
