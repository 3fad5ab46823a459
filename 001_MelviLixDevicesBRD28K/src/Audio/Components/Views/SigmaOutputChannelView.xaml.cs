/*
 * Code-behind for the output channel view, exported through MEF so the container can create it;
 * the constructor loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace MelviLix.Devices.BRD28K.Audio.Components.Views
{
    /// <summary>
    /// Logica di interazione per SigmaOutputChannelView.xaml
    /// </summary>
    [Export]
    public partial class SigmaOutputChannelView : UserControl
    {
        public SigmaOutputChannelView()
        {
            InitializeComponent();
        }
    }
}
