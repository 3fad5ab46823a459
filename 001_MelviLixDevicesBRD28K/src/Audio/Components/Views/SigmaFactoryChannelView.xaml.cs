/*
 * Code-behind for a WPF user control exported through MEF. Construction only calls
 * InitializeComponent to load its XAML layout.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelviLix.Devices.BRD28K.Audio.Components.Views
{
    [Export]
    public partial class SigmaFactoryChannelView : UserControl
    {
        #region Constructors

        public SigmaFactoryChannelView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
