/*
 * Code-behind for the default parameter view, exported through MEF; the constructor only loads its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace MelviLix.Devices.BRD28K.Audio.Components.Views.SigmaParameter
{
    /// <summary>
    /// Logica di interazione per Default.xaml
    /// </summary>
    [System.ComponentModel.Composition.Export]
    public partial class Default : UserControl
    {
        public Default()
        {
            InitializeComponent();
        }
    }
}
