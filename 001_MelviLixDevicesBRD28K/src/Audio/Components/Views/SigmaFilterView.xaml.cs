using System.ComponentModel.Composition;

namespace MelviLix.Devices.BRD28K.Audio.Components.Views
{
    /// <summary>
    /// Interaction logic for SigmaFilterView.xaml
    /// </summary>
    [Export]
    public partial class SigmaFilterView
    {
        /// <summary>
        /// Exported through MEF so the view can be composed by type.
        /// </summary>
        public SigmaFilterView()
        {
            InitializeComponent();
        }
    }
}
